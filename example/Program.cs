// The example: the host binds the engine stand-in and exports a small JS object; then a game script uses the API.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EngineStandIn;
using UnityEngine;
using UnityEngine.OpenHarmony;

static class Program
{
    static void Main()
    {
        // Binding runs before the export and before any game-script call, so all later helper use
        // happens after it.
        Binder.Bind();
        OpenHarmonyPermissionBindingsHelpers.Granting.Add(Permission.Camera);
        OpenHarmonyJSBindingsHelpers.Export("greeter", new Dictionary<string, object>
        {
            ["greet"] = new JSFunction((self, args) => ((JSFunction)args[1])(null, new object[] { "Hello, " + args[0] })),
            ["squares"] = new JSFunction((self, args) =>
            {
                // The count is unboxed as a double and then truncated to int, so args[0] must
                // arrive as a boxed double; a count of 5 fills 0, 1, 4, 9, 16.
                var squares = new int[(int)(double)args[0]];
                for (int i = 0; i < squares.Length; i++)
                    squares[i] = i * i;
                // Each int takes four bytes, so five squares need a 20-byte buffer, and BlockCopy
                // copies the raw ints in the machine's byte order.
                var bytes = new byte[squares.Length * sizeof(int)];
                Buffer.BlockCopy(squares, 0, bytes, 0, bytes.Length);
                return new TypedArray(OpenHarmonyJSHelper.JSTypedArrayType.Int32Array, new ArrayBuffer(bytes), 0, squares.Length);
            }),
            ["bytes"] = new JSFunction((self, args) => new ArrayBuffer(new byte[] { 0x4f, 0x48 })),
        });
        GameScript();
    }

    /// <summary>
    /// NoInlining keeps GameScript a separate method rather than merged into Main.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static void GameScript()
    {
        var greeter = new OpenHarmonyJSObject("greeter");
        // The greet export passes this callback "Hello, OpenHarmony", which it upper-cases and
        // ends with "!".
        var shout = new OpenHarmonyJSCallback(args => args[0].As<string>().ToUpperInvariant() + "!");
        Console.WriteLine("greet: " + greeter.Call<string>("greet", "OpenHarmony", shout));
        Console.WriteLine("squares: " + string.Join(", ", greeter.Call<int[]>("squares", 5)));
        // BitConverter prints the returned bytes as hyphen-separated hex pairs.
        Console.WriteLine("bytes: " + BitConverter.ToString(greeter.Call<OpenHarmonyJSArrayBuffer>("bytes").GetValue()));

        var callbacks = new PermissionCallbacks();
        callbacks.PermissionGranted += name => Console.WriteLine("granted: " + name);
        callbacks.PermissionDenied += name => Console.WriteLine("denied: " + name);
        // Both permissions go in one request, and each outcome reaches the handlers attached
        // above.
        Permission.RequestUserPermissions(new[] { Permission.Camera, Permission.Microphone }, callbacks);

        Console.WriteLine("pre-download: " + TextureManager.PreDownloadTextureAsync(new GameObject()));
    }
}
