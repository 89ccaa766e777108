// Stand-in for the engine's native side: the binder. Unity embeds Mono and registers each internal call of the
// UnityEngine assembly; this does the same from managed code, binding each extern to the static method of the same
// name and parameters in this assembly's class named by the extern's [StaticAccessor] (else its type's).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine.Bindings;

namespace EngineStandIn
{
    /// <summary>
    /// Binds the internal calls of the UnityEngine assembly to the stand-in.
    /// </summary>
    public static class Binder
    {
        static bool s_Bound;

        [DllImport("__Internal")]
        static extern void mono_dangerous_add_raw_internal_call(string name, IntPtr method);

        /// <summary>
        /// Binds every internal call; call it once before any code that uses the UnityEngine API is compiled.
        /// </summary>
        public static void Bind()
        {
            if (s_Bound)
                return;
            var missing = new List<string>();
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (Type type in typeof(StaticAccessorAttribute).Assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(all))
                {
                    if ((method.GetMethodImplementationFlags() & MethodImplAttributes.InternalCall) == 0)
                        continue;
                    var accessor = method.GetCustomAttribute<StaticAccessorAttribute>() ?? type.GetCustomAttribute<StaticAccessorAttribute>();
                    Type standIn = accessor == null ? null : typeof(Binder).Assembly.GetType("EngineStandIn." + accessor.Name);
                    var parameters = Array.ConvertAll(method.GetParameters(), p => p.ParameterType);
                    MethodInfo target = standIn?.GetMethod(method.Name, BindingFlags.Public | BindingFlags.Static, null, parameters, null);
                    if (target == null || target.ReturnType != method.ReturnType)
                    {
                        missing.Add(type.FullName + "::" + method.Name);
                        continue;
                    }
                    mono_dangerous_add_raw_internal_call(type.FullName + "::" + method.Name, target.MethodHandle.GetFunctionPointer());
                }
            }
            if (missing.Count > 0)
                throw new MissingMethodException("The engine stand-in has no method for: " + string.Join(", ", missing));
            s_Bound = true;
        }
    }
}
