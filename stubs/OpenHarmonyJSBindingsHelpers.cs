// Stand-in for OpenHarmony's JS runtime and its N-API behind the engine (not rebuilt): N-API-like handles over a
// plain table of JS values. A JS value is a plain C# value: Undefined, null, bool, double (number), long or ulong
// (BigInt), string, Dictionary<string, object> (object), object[] (array), JSFunction (function), ArrayBuffer or
// TypedArray. The app's JS side exports its values by name with Export; its functions are C# delegates.
// As in N-API, the handles made while JS calls a C# callback are released when it returns; a reference holds its
// value.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using static UnityEngine.OpenHarmonyJSHelper;

namespace EngineStandIn
{
    /// <summary>
    /// A JS function: called with its `this` and its arguments, it returns a JS value.
    /// </summary>
    public delegate object JSFunction(object thisValue, object[] args);

    /// <summary>
    /// A JS ArrayBuffer: its bytes at a fixed native address.
    /// </summary>
    public class ArrayBuffer
    {
        /// <summary>
        /// The address of the bytes.
        /// </summary>
        public readonly IntPtr Data;

        /// <summary>
        /// The number of bytes.
        /// </summary>
        public readonly int Length;

        /// <summary>
        /// A new ArrayBuffer holding a copy of the bytes.
        /// </summary>
        public ArrayBuffer(byte[] bytes)
        {
            Length = bytes.Length;
            Data = Marshal.AllocHGlobal(Math.Max(Length, 1));
            Marshal.Copy(bytes, 0, Data, Length);
        }
    }

    /// <summary>
    /// A JS typed array: a view of length elements of its type, from byteOffset into its ArrayBuffer.
    /// </summary>
    public class TypedArray
    {
        internal readonly JSTypedArrayType m_Type;
        internal readonly ArrayBuffer m_Buffer;
        internal readonly int m_ByteOffset;
        internal readonly int m_Length;

        /// <summary>
        /// A new view of the buffer.
        /// </summary>
        public TypedArray(JSTypedArrayType type, ArrayBuffer buffer, int byteOffset, int length)
        {
            m_Type = type;
            m_Buffer = buffer;
            m_ByteOffset = byteOffset;
            m_Length = length;
        }
    }

    /// <summary>
    /// The JS runtime, bound to UnityEngine.OpenHarmonyJSAPI. Handle zero is JS null.
    /// </summary>
    public static class OpenHarmonyJSBindingsHelpers
    {
        /// <summary>
        /// The JS value undefined.
        /// </summary>
        public static readonly object Undefined = new object();

        static readonly int[] s_ElementSizes = { 1, 1, 1, 2, 2, 4, 4, 4, 8, 8, 8 };
        static readonly ConcurrentDictionary<string, object> s_Exports = new ConcurrentDictionary<string, object>();
        static readonly ConcurrentDictionary<IntPtr, object> s_Values = new ConcurrentDictionary<IntPtr, object>();
        static readonly ConcurrentDictionary<IntPtr, object> s_References = new ConcurrentDictionary<IntPtr, object>();
        static readonly ConcurrentDictionary<IntPtr, NapiCallbackFunc> s_Callbacks = new ConcurrentDictionary<IntPtr, NapiCallbackFunc>();
        static long s_LastHandle = 0;

        /// <summary>
        /// The app's JS side exports a value under a name.
        /// </summary>
        public static void Export(string exportedName, object value)
        {
            s_Exports[exportedName] = value;
        }

        static IntPtr NewHandle()
        {
            return (IntPtr)Interlocked.Increment(ref s_LastHandle);
        }

        static IntPtr New(object value)
        {
            if (value == null)
                return IntPtr.Zero;
            IntPtr handle = NewHandle();
            s_Values[handle] = value;
            return handle;
        }

        static T Value<T>(IntPtr jsValue)
        {
            // Reading a number, boolean or string from the zero handle (JS null) gives 0, false or
            // null here, whereas N-API's napi_get_value_* calls fail on a null value.
            return jsValue == IntPtr.Zero ? default(T) : (T)s_Values[jsValue];
        }

        static unsafe IntPtr NewArray<T>(T* elements, int length) where T : unmanaged
        {
            var array = new object[length];
            for (int i = 0; i < length; i++)
                array[i] = elements[i] is int number ? (double)number : (object)elements[i];
            return New(array);
        }

        static IDictionary<string, object> Target(IntPtr jsObjectRef)
        {
            return Value<IDictionary<string, object>>(GetNapiValueByNapiRef(jsObjectRef));
        }

        public static int TypeOf(IntPtr jsObject)
        {
            object value = Value<object>(jsObject);
            if (value == Undefined)
                return (int)JSType.Undefined;
            if (value == null)
                return (int)JSType.Null;
            if (value is bool)
                return (int)JSType.Boolean;
            if (value is double)
                return (int)JSType.Number;
            if (value is string)
                return (int)JSType.String;
            if (value is long || value is ulong)
                return (int)JSType.Bigint;
            return (int)(value is JSFunction ? JSType.Function : JSType.Object);
        }

        public static bool IsArray(IntPtr jsObject)
        {
            return Value<object>(jsObject) is object[];
        }

        public static bool IsArrayBuffer(IntPtr jsObject)
        {
            return Value<object>(jsObject) is ArrayBuffer;
        }

        public static bool IsTypedArray(IntPtr jsObject)
        {
            return Value<object>(jsObject) is TypedArray;
        }

        public static IntPtr GetExportedNapiValue(string exportedName)
        {
            return s_Exports.TryGetValue(exportedName, out object value) ? New(value) : IntPtr.Zero;
        }

        public static IntPtr GetNapiValueByNapiRef(IntPtr jsObjectRef)
        {
            return jsObjectRef == IntPtr.Zero ? IntPtr.Zero : New(s_References[jsObjectRef]);
        }

        public static IntPtr CreateNapiReference(IntPtr jsObject)
        {
            if (jsObject == IntPtr.Zero)
                return IntPtr.Zero;
            IntPtr reference = NewHandle();
            s_References[reference] = Value<object>(jsObject);
            return reference;
        }

        public static bool DeleteNapiReference(IntPtr jsObjectRef)
        {
            return s_References.TryRemove(jsObjectRef, out object _);
        }

        public static IntPtr GetNamedProperty(IntPtr jsObjectRef, string propertyName)
        {
            return New(Target(jsObjectRef).TryGetValue(propertyName, out object value) ? value : Undefined);
        }

        /// <summary>
        /// Only a Dictionary target can take properties here: an array, function or buffer target
        /// throws InvalidCastException, although JS lets any object carry named properties.
        /// </summary>
        public static bool SetNamedProperty(IntPtr jsObjectRef, string propertyName, IntPtr jsVaule)
        {
            Target(jsObjectRef)[propertyName] = Value<object>(jsVaule);
            return true;
        }

        public static unsafe IntPtr CallFunction(IntPtr jsObjectRef, string methodName, int argc, IntPtr* jsArgv)
        {
            IDictionary<string, object> target = Target(jsObjectRef);
            var args = new object[argc];
            for (int i = 0; i < argc; i++)
                args[i] = Value<object>(jsArgv[i]);
            return New(((JSFunction)target[methodName])(target, args));
        }

        public static IntPtr AcquireCallbackGCHandle(NapiCallbackFunc callback)
        {
            IntPtr handle = NewHandle();
            s_Callbacks[handle] = callback;
            return handle;
        }

        public static void ReleaseCallbackGCHandle(IntPtr callbackPtr)
        {
            s_Callbacks.TryRemove(callbackPtr, out NapiCallbackFunc _);
        }

        public static IntPtr CreateFunction(IntPtr callbackGCHandle)
        {
            return New(new JSFunction((thisValue, args) =>
            {
                long scope = Interlocked.Read(ref s_LastHandle);
                object result = Value<object>(ConvertToJSValue(s_Callbacks[callbackGCHandle](Array.ConvertAll(args, New))));
                foreach (IntPtr handle in s_Values.Keys)
                    if ((long)handle > scope)
                        s_Values.TryRemove(handle, out object _);
                return result;
            }));
        }

        public static IntPtr CreateObject()
        {
            return New(new Dictionary<string, object>());
        }

        public static IntPtr CreateInt(int vaule)
        {
            return New((double)vaule);
        }

        public static IntPtr CreateUInt(uint vaule)
        {
            return New((double)vaule);
        }

        public static IntPtr CreateBoolean(bool value)
        {
            return New(value);
        }

        /// <summary>
        /// The long is kept as it is, so TypeOf reports it as a BigInt; N-API's napi_create_int64
        /// makes a JS number instead.
        /// </summary>
        public static IntPtr CreateInt64(long value)
        {
            return New(value);
        }

        public static IntPtr CreateUInt64(ulong value)
        {
            return New(value);
        }

        public static IntPtr CreateDouble(double value)
        {
            return New(value);
        }

        public static IntPtr CreateStringUTF8(string value)
        {
            return New(value);
        }

        public static IntPtr CreateArrayBuffer(int length)
        {
            return New(new ArrayBuffer(new byte[length]));
        }

        public static int GetValueInt(IntPtr jsValue)
        {
            // NaN and the infinities are not mapped to 0 here, as N-API's napi_get_value_int32
            // maps them.
            return unchecked((int)(long)Value<double>(jsValue));
        }

        public static uint GetValueUInt(IntPtr jsValue)
        {
            return unchecked((uint)(long)Value<double>(jsValue));
        }

        public static bool GetValueBoolean(IntPtr jsValue)
        {
            return Value<bool>(jsValue);
        }

        /// <summary>
        /// N-API's napi_get_value_int64 takes only a number, but this stub also takes a BigInt
        /// (long or ulong, with a ulong wrapped); it does not map non-finite numbers to 0 or
        /// saturate out-of-range numbers as N-API does.
        /// </summary>
        public static long GetValueInt64(IntPtr jsValue)
        {
            object value = Value<object>(jsValue);
            return value is double number ? (long)number : value is ulong big ? unchecked((long)big) : (long)value;
        }

        public static ulong GetValueUInt64(IntPtr jsValue)
        {
            return unchecked((ulong)GetValueInt64(jsValue));
        }

        public static double GetValueDouble(IntPtr jsValue)
        {
            return Value<double>(jsValue);
        }

        public static string GetValueStringUTF8(IntPtr jsValue)
        {
            return Value<string>(jsValue);
        }

        public static int GetArrayLength(IntPtr jsValue)
        {
            return Value<object[]>(jsValue).Length;
        }

        public static int GetArrayBufferLength(IntPtr jsValue)
        {
            return Value<ArrayBuffer>(jsValue).Length;
        }

        public static IntPtr GetValueFromArrayBuffer(IntPtr jsValue)
        {
            return Value<ArrayBuffer>(jsValue).Data;
        }

        public static IntPtr CreateArrayWithLength(int length)
        {
            var array = new object[length];
            for (int i = 0; i < length; i++)
                array[i] = Undefined;
            return New(array);
        }

        /// <summary>
        /// An index at or past the end throws IndexOutOfRangeException here, whereas reading a JS
        /// array there gives undefined.
        /// </summary>
        public static IntPtr GetArrayElement(IntPtr jsArray, int index)
        {
            return New(Value<object[]>(jsArray)[index]);
        }

        /// <summary>
        /// An index at or past the end throws IndexOutOfRangeException here, whereas a JS array
        /// grows to take the element.
        /// </summary>
        public static bool SetArrayElement(IntPtr jsArray, int index, IntPtr jsValue)
        {
            Value<object[]>(jsArray)[index] = Value<object>(jsValue);
            return true;
        }

        public static IntPtr GetTypedArrayInfo(IntPtr jsValue, ref int type, ref ulong arrayLength, ref int itemSize, ref ulong byteOffset)
        {
            var typedArray = Value<TypedArray>(jsValue);
            type = (int)typedArray.m_Type;
            arrayLength = (ulong)typedArray.m_Length;
            itemSize = s_ElementSizes[type];
            byteOffset = (ulong)typedArray.m_ByteOffset;
            return typedArray.m_Buffer.Data + typedArray.m_ByteOffset;
        }

        public static unsafe void SetValueToArrayBuffer(IntPtr jsValue, byte* byteValue, int length)
        {
            var buffer = Value<ArrayBuffer>(jsValue);
            Buffer.MemoryCopy(byteValue, (void*)buffer.Data, buffer.Length, length);
        }

        public static unsafe IntPtr CreateIntArray(int* pArray, int length)
        {
            return NewArray(pArray, length);
        }

        public static unsafe IntPtr CreateBooleanArray(bool* pArray, int length)
        {
            return NewArray(pArray, length);
        }

        public static unsafe IntPtr CreateInt64Array(long* pArray, int length)
        {
            return NewArray(pArray, length);
        }

        public static unsafe IntPtr CreateDoubleArray(double* pArray, int length)
        {
            return NewArray(pArray, length);
        }
    }
}
