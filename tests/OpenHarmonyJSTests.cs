/*
 * Checks the C# side of the OpenHarmony JS bridge against JS values modelled by exported
 * dictionaries, JSFunction delegates and byte buffers. Each test builds an 'app' object whose
 * functions echo, add, name a type, store a value on the object and call that stored value, so a
 * C# call can be traced to the JS side and back. The tests go through that object to check calls,
 * fields, statics, conversions of primitives, arrays, typed arrays and buffers, callbacks from JS,
 * and the release of references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EngineStandIn;
using Xunit;
using static UnityEngine.OpenHarmonyJSHelper;

namespace UnityEngine.Tests
{
    public class OpenHarmonyJSTests
    {
        /// <summary>
        /// The dictionary exported as 'app'; tests read it to see what JS-side functions stored on
        /// it.
        /// </summary>
        readonly Dictionary<string, object> m_App;

        public OpenHarmonyJSTests()
        {
            Binder.Bind();
            // typeOf names the C# type an argument arrives as; keep stores its first argument on
            // the object it was called on, and callKept calls that stored value with no receiver
            // and the same arguments.
            m_App = new Dictionary<string, object>
            {
                ["version"] = 3.0,
                ["echo"] = new JSFunction((self, args) => args[0]),
                ["typeOf"] = new JSFunction((self, args) => args[0] == null ? "null" : args[0].GetType().Name),
                ["add"] = new JSFunction((self, args) => (double)args[0] + (double)args[1]),
                ["keep"] = new JSFunction((self, args) => ((IDictionary<string, object>)self)["kept"] = args[0]),
                ["callKept"] = new JSFunction((self, args) => ((JSFunction)((IDictionary<string, object>)self)["kept"])(null, args)),
                ["sumBytes"] = new JSFunction((self, args) =>
                {
                    // Reads the buffer's bytes from its native address and returns their sum as a
                    // double.
                    var buffer = (ArrayBuffer)args[0];
                    var bytes = new byte[buffer.Length];
                    System.Runtime.InteropServices.Marshal.Copy(buffer.Data, bytes, 0, bytes.Length);
                    return (double)bytes.Sum(b => b);
                }),
                ["makeBuffer"] = new JSFunction((self, args) => new ArrayBuffer(new byte[] { 7, 8, 9 })),
            };
            OpenHarmonyJSBindingsHelpers.Export("app", m_App);
        }

        /// <summary>
        /// Exports a value under 'value' and reads it back through an OpenHarmonyJSObject, to test
        /// conversion from JS values to C# types.
        /// </summary>
        static T Exported<T>(object jsValue)
        {
            OpenHarmonyJSBindingsHelpers.Export("value", jsValue);
            return new OpenHarmonyJSObject("value").As<T>();
        }

        /// <summary>
        /// Builds a typed array over a buffer that holds byteOffset zero bytes before the values'
        /// raw bytes; one double at offset 16 gives a 24-byte buffer whose element sits in bytes 16
        /// to 23.
        /// </summary>
        static TypedArray Typed(JSTypedArrayType type, Array values, int byteOffset)
        {
            int size = Buffer.ByteLength(values);
            var bytes = new byte[byteOffset + size];
            Buffer.BlockCopy(values, 0, bytes, byteOffset, size);
            return new TypedArray(type, new ArrayBuffer(bytes), byteOffset, values.Length);
        }

        [Fact]
        public void ExportedObjectIsCalledWithArgumentsAndGivesItsResult()
        {
            var app = new OpenHarmonyJSObject("app");
            // keep stores the argument on the exported dictionary itself, which shows that the
            // receiver given to JSFunction is that object.
            app.Call("keep", "kept by JS");
            Assert.Equal("kept by JS", m_App["kept"]);
            // add casts both arguments to double, so an int and a float must both arrive as
            // doubles: 2 + 3.5 = 5.5.
            Assert.Equal(5.5, app.Call<double>("add", 2, 3.5f));
            // An object array holding null gives one null argument, not a null argument list.
            Assert.Equal("null", app.Call<string>("typeOf", new object[] { null }));
            Assert.Equal("Int64", app.Call<string>("typeOf", 5L));
            // A long arrives as Int64, not as a double. The cast makes the string array a single
            // argument; uncast, it would be taken as the params list itself. It arrives as
            // Object[].
            Assert.Equal("Object[]", app.Call<string>("typeOf", (object)new[] { "a" }));
        }

        [Fact]
        public void UnknownExportedNameIsLoggedAndItsCallsThrow()
        {
            var log = new StringWriter();
            TextWriter error = Console.Error;
            // Console.Error is captured to read the bridge's log, and finally restores it, so a
            // failing assertion can't leave it redirected.
            Console.SetError(log);
            try
            {
                var missing = new OpenHarmonyJSObject("missing");
                // Calls and reads on a name that was never exported are expected to throw
                // InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => missing.Call("f"));
                Assert.Throws<InvalidOperationException>(() => missing.Get<int>("x"));
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains("Failed to instantiate OpenHarmonyJS Object with [missing].", log.ToString());
        }

        [Fact]
        public void ClassStaticsAreCalledReadAndWritten()
        {
            OpenHarmonyJSBindingsHelpers.Export("Counter", new Dictionary<string, object>
            {
                ["count"] = 1.0,
                ["increment"] = new JSFunction((self, args) => ((IDictionary<string, object>)self)["count"] = (double)((IDictionary<string, object>)self)["count"] + (double)args[0]),
            });
            var counter = new OpenHarmonyJSClass("Counter");
            // increment adds its argument to count and returns the new value: 1 + 2 = 3, then 3 +
            // 1 = 4.
            Assert.Equal(3, counter.CallStatic<int>("increment", 2));
            counter.CallStatic("increment", 1);
            Assert.Equal(4, counter.GetStatic<int>("count"));
            // A uint written to the static is read back as a long.
            Assert.True(counter.SetStatic("count", 10u));
            Assert.Equal(10L, counter.GetStatic<long>("count"));
        }

        [Fact]
        public void ObjectFieldsAreReadAndWritten()
        {
            var app = new OpenHarmonyJSObject("app");
            // version is stored as the double 3.0 and read as the int 3; Set writes straight into
            // the exported dictionary.
            Assert.Equal(3, app.Get<int>("version"));
            Assert.True(app.Set("name", "game"));
            Assert.Equal("game", m_App["name"]);
            Assert.Equal("game", app.Get<string>("name"));
        }

        [Fact]
        public void PrimitivesAndStringsGoToJSAndBack()
        {
            var app = new OpenHarmonyJSObject("app");
            // Each value must come back equal after going to JS and back; ulong.MaxValue, which a
            // double can't hold exactly, must still come back unchanged.
            void RoundTrip<T>(T value) => Assert.Equal(value, app.Call<T>("echo", value));
            RoundTrip(-7);
            RoundTrip(true);
            RoundTrip((byte)200);
            RoundTrip((sbyte)-100);
            RoundTrip((short)-30000);
            RoundTrip(long.MinValue);
            RoundTrip((ushort)60000);
            RoundTrip(uint.MaxValue);
            RoundTrip(ulong.MaxValue);
            RoundTrip(1.5f);
            RoundTrip(Math.PI);
            RoundTrip('z');
            RoundTrip("text");
            // An empty string read as a char gives '\0'.
            Assert.Equal('\0', app.Call<char>("echo", ""));
        }

        [Fact]
        public void ArraysGoToJSAndComeBackByElementKind()
        {
            var app = new OpenHarmonyJSObject("app");
            // Arrays of int, byte, sbyte, short, ushort, uint and float all come back as double
            // arrays with the same values; bool and long arrays keep their types.
            Assert.Equal(new double[] { 1, -2 }, app.Call<double[]>("echo", new[] { 1, -2 }));
            Assert.Equal(new double[] { 255, 0 }, app.Call<double[]>("echo", new byte[] { 255, 0 }));
            Assert.Equal(new double[] { -128 }, app.Call<double[]>("echo", new sbyte[] { -128 }));
            Assert.Equal(new double[] { -300 }, app.Call<double[]>("echo", new short[] { -300 }));
            Assert.Equal(new double[] { 65535 }, app.Call<double[]>("echo", new ushort[] { 65535 }));
            Assert.Equal(new double[] { uint.MaxValue }, app.Call<double[]>("echo", new[] { uint.MaxValue }));
            Assert.Equal(new double[] { 0.5 }, app.Call<double[]>("echo", new[] { 0.5f }));
            Assert.Equal(new double[] { 0.25 }, app.Call<double[]>("echo", new[] { 0.25 }));
            Assert.Equal(new[] { true, false }, app.Call<bool[]>("echo", new[] { true, false }));
            Assert.Equal(new[] { long.MaxValue, -1L }, app.Call<long[]>("echo", new[] { long.MaxValue, -1L }));
            // A char array comes back as one-character strings; the cast below makes the string
            // array a single argument.
            Assert.Equal(new[] { "a", "b" }, app.Call<string[]>("echo", new[] { 'a', 'b' }));
            Assert.Equal(new[] { "x", "" }, app.Call<string[]>("echo", (object)new[] { "x", "" }));
            // An array of bridge objects comes back as objects that can still be read, here the
            // app's version.
            OpenHarmonyJSObject[] objects = app.Call<OpenHarmonyJSObject[]>("echo", (object)new[] { app, app });
            Assert.Equal(3, objects[1].Get<int>("version"));
            // An empty array comes back as null.
            Assert.Null(app.Call<double[]>("echo", new int[0]));
        }

        [Fact]
        public void TypedArraysOfEveryKindBecomeTheirCSharpArrays()
        {
            // Each typed-array kind must be read back as the matching C# array; Uint8ClampedArray
            // maps to byte, and the two BigInt kinds map to long and ulong.
            void Check<T>(JSTypedArrayType type, T[] values, int byteOffset = 0) => Assert.Equal(values, Exported<T[]>(Typed(type, values, byteOffset)));
            Check(JSTypedArrayType.Int8Array, new sbyte[] { -1, 2 });
            Check(JSTypedArrayType.Uint8Array, new byte[] { 1, 255 });
            Check(JSTypedArrayType.Uint8ClampedArray, new byte[] { 0, 128 });
            Check(JSTypedArrayType.Int16Array, new short[] { -2, 3 });
            Check(JSTypedArrayType.Uint16Array, new ushort[] { 65535 });
            Check(JSTypedArrayType.Int32Array, new[] { int.MinValue, 5 });
            Check(JSTypedArrayType.Uint32Array, new[] { uint.MaxValue });
            Check(JSTypedArrayType.Float32Array, new[] { 1.5f, -0.25f });
            // Offset 16 checks that reading starts at the view's offset and not at the start of
            // the buffer.
            Check(JSTypedArrayType.Float64Array, new[] { Math.E }, 16);
            Check(JSTypedArrayType.BigInt64Array, new[] { long.MinValue });
            Check(JSTypedArrayType.BigUint64Array, new[] { ulong.MaxValue });
            // An empty typed array gives null, and so does an empty ArrayBuffer below.
            Assert.Null(Exported<int[]>(Typed(JSTypedArrayType.Int32Array, new int[0], 0)));
        }

        [Fact]
        public void ArrayBufferBecomesItsBytes()
        {
            Assert.Equal(new byte[] { 1, 2, 3 }, Exported<byte[]>(new ArrayBuffer(new byte[] { 1, 2, 3 })));
            Assert.Null(Exported<byte[]>(new ArrayBuffer(new byte[0])));
        }

        [Fact]
        public void UnsupportedTypesAreRefused()
        {
            var app = new OpenHarmonyJSObject("app");
            // Each case must throw exactly Exception, since Assert.Throws rejects derived types: a
            // DateTime, an array of them, a ulong array (though a single ulong round-trips), a
            // number read as DateTime, and an array holding Undefined.
            Assert.Throws<Exception>(() => app.Call("echo", DateTime.Now));
            Assert.Throws<Exception>(() => app.Call("echo", new[] { DateTime.Now }));
            Assert.Throws<Exception>(() => app.Call("echo", new[] { ulong.MaxValue }));
            Assert.Throws<Exception>(() => app.Call<DateTime>("echo", 1));
            Assert.Throws<Exception>(() => Exported<Array>(new object[] { OpenHarmonyJSBindingsHelpers.Undefined }));
        }

        [Fact]
        public void CallbackIsCalledByJSWithArgumentsAndReturnsToJS()
        {
            var app = new OpenHarmonyJSObject("app");
            // callKept passes 14.0 and "abc" on to the callback stored by keep: 14 × 3 = 42.
            var callback = new OpenHarmonyJSCallback(args => args[0].As<int>() * args[1].As<string>().Length);
            app.Call("keep", callback);
            Assert.Equal(42, app.Call<int>("callKept", 14.0, "abc"));
        }

        [Fact]
        public void ArrayBufferIsFilledReadAndPassedBothWays()
        {
            var app = new OpenHarmonyJSObject("app");
            var buffer = new OpenHarmonyJSArrayBuffer(3);
            buffer.SetValue(new byte[] { 10, 20, 30 });
            // This second write, shorter than the 3-byte buffer, is expected to leave the contents
            // as they are.
            buffer.SetValue(new byte[] { 1, 2 });
            Assert.Equal(new byte[] { 10, 20, 30 }, buffer.GetValue());
            // sumBytes reads the buffer's memory on the JS side: 10 + 20 + 30 = 60.
            Assert.Equal(60, app.Call<int>("sumBytes", buffer));
            Assert.Equal(new byte[] { 7, 8, 9 }, app.Call<OpenHarmonyJSArrayBuffer>("makeBuffer").GetValue());
            // A zero-length buffer reads as null.
            Assert.Null(new OpenHarmonyJSArrayBuffer(0).GetValue());
            OpenHarmonyJSArrayBuffer kept = null;
            // The callback keeps the buffer wrapper it gets from JS; a write through it must show
            // in the original, so both share one memory.
            app.Call("keep", new OpenHarmonyJSCallback(args => kept = args[0].As<OpenHarmonyJSArrayBuffer>()));
            app.Call("callKept", buffer);
            Assert.Equal(new byte[] { 10, 20, 30 }, kept.GetValue());
            kept.SetValue(new byte[] { 3, 2, 1 });
            Assert.Equal(new byte[] { 3, 2, 1 }, buffer.GetValue());
        }

        [Fact]
        public void DisposeReleasesTheReferencesAndLaterCallsThrow()
        {
            var app = new OpenHarmonyJSObject("app");
            var counter = new OpenHarmonyJSClass("app");
            var callback = new OpenHarmonyJSCallback(args => 1);
            var buffer = new OpenHarmonyJSArrayBuffer(2);
            app.Call("keep", callback);
            // The references are read before disposing, so that their lookups can be tried
            // afterwards.
            IntPtr[] references = { app.GetNapiRef(), counter.GetNapiRef(), callback.GetNapiRef(), buffer.GetNapiRef() };
            app.Dispose();
            counter.Dispose();
            callback.Dispose();
            buffer.Dispose();
            foreach (IntPtr reference in references)
                Assert.Throws<KeyNotFoundException>(() => OpenHarmonyJSAPI.GetNapiValueByNapiRef(reference));
            Assert.Throws<InvalidOperationException>(() => app.Call<int>("add", 1, 2));
            Assert.Throws<InvalidOperationException>(() => counter.CallStatic("add", 1, 2));
            // A new object for 'app' still resolves, but its stored callback is disposed, so
            // calling it is expected to throw KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => new OpenHarmonyJSObject("app").Call("callKept"));
        }
    }
}
