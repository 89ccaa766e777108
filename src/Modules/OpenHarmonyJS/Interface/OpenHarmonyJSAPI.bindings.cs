/*
 * Exposes native N-API helpers to C# as static internal calls, which the binding attributes route
 * to the static members of OpenHarmonyJSBindingsHelpers under the PLATFORM_OPENHARMONY native
 * condition. JavaScript values travel as raw IntPtr handles: the Create methods turn a C# value
 * into a handle, the GetValue methods read one back, and CreateNapiReference turns a handle into a
 * reference that the wrapper classes store, resolve with GetNapiValueByNapiRef and free with
 * DeleteNapiReference. The managed overloads pin C# arrays with fixed and pass pointer and length
 * to the matching extern, and the string and object helpers build a JavaScript array one element
 * at a time.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine.Bindings;

namespace UnityEngine
{

    /// <summary>
    /// OpenHarmonyJS Bindings APIs.
    /// </summary>

    [NativeHeader("Modules/OpenHarmonyJS/Public/OpenHarmonyJSBindingsHelpers.h")]
    [StaticAccessor("OpenHarmonyJSBindingsHelpers", StaticAccessorType.DoubleColon)]
    [NativeConditional("PLATFORM_OPENHARMONY")]
    public static class OpenHarmonyJSAPI
    {
        /// <summary>
        /// The type comes back as a raw int, and no managed enum here names the codes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern int TypeOf(IntPtr jsObject);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern bool IsArray(IntPtr jsObject);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern bool IsArrayBuffer(IntPtr jsObject);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern bool IsTypedArray(IntPtr jsObject);

        /// <summary>
        /// OpenHarmonyJSBase's name constructor passes this result straight to CreateNapiReference
        /// and treats a zero reference as a failed lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr GetExportedNapiValue(string exportedName);

        /// <summary>
        /// The wrappers' GetNapiValue methods call this on every access rather than returning a
        /// stored value handle, so only the reference is kept between calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr GetNapiValueByNapiRef(IntPtr jsObjectRef);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateNapiReference(IntPtr jsObject);

        /// <summary>
        /// This is the one call marked ThreadSafe, and it is reached from the finalizers of
        /// OpenHarmonyJSArrayBuffer and OpenHarmonyJSCallback through Dispose, which run on the
        /// finalizer thread rather than the caller's thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [ThreadSafe]
        public static extern bool DeleteNapiReference(IntPtr jsObjectRef);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr GetNamedProperty(IntPtr jsObjectRef, string propertyName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern bool SetNamedProperty(IntPtr jsObjectRef, string propertyName, IntPtr jsVaule);

        /// <summary>
        /// OpenHarmonyJSBase passes its stored reference here rather than a resolved value,
        /// together with argc handles read from jsArgv, and gets the result handle back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern unsafe IntPtr CallFunction(IntPtr jsObjectRef, string methodName, int argc, IntPtr* jsArgv);

        /// <summary>
        /// The array is pinned only for the call; a null or empty array pins as a null pointer, so
        /// a call with no arguments reaches native code as argc 0 with a null pointer. argc is
        /// passed as given, so callers keep it no larger than jsArgv.Length.
        /// </summary>
        public static unsafe IntPtr CallFunction(IntPtr jsObjectRef, string methodName, int argc, IntPtr[] jsArgv)
        { fixed (IntPtr* v = jsArgv) { return CallFunction(jsObjectRef, methodName, argc, v); } }

        /// <summary>
        /// OpenHarmonyJSCallback passes the returned handle to CreateFunction and frees it with
        /// ReleaseCallbackGCHandle in its Dispose.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr AcquireCallbackGCHandle(NapiCallbackFunc callback);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern void ReleaseCallbackGCHandle(IntPtr callbackPtr);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateFunction(IntPtr callbackGCHandle);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateObject();

      

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateInt(int vaule);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateUInt(uint vaule);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateBoolean(bool value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateInt64(long value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateUInt64(ulong value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateDouble(double value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateStringUTF8(string value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateArrayBuffer(int length);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern int GetValueInt(IntPtr jsValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern uint GetValueUInt(IntPtr jsValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern bool GetValueBoolean(IntPtr jsValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern long GetValueInt64(IntPtr jsValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern ulong GetValueUInt64(IntPtr jsValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern double GetValueDouble(IntPtr jsValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern string GetValueStringUTF8(IntPtr jsValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern int GetArrayLength(IntPtr jsValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern int GetArrayBufferLength(IntPtr jsValue);

        /// <summary>
        /// OpenHarmonyJSArrayBuffer copies its stored length in bytes from this pointer with
        /// Marshal.Copy and treats IntPtr.Zero as no data.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr GetValueFromArrayBuffer(IntPtr jsValue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr CreateArrayWithLength(int length);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr GetArrayElement(IntPtr jsArray, int index);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern bool SetArrayElement(IntPtr jsArray, int index, IntPtr jsValue);

        /// <summary>
        /// The four extra results come back through ref parameters, so callers must assign those
        /// variables before the call, as C# requires for ref arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern IntPtr GetTypedArrayInfo(IntPtr jsValue, ref int type, ref ulong arrayLength, ref int itemSize, ref ulong byteOffset);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern unsafe void SetValueToArrayBuffer(IntPtr jsValue, byte* byteValue, int length);

        public static unsafe void SetValueToArrayBuffer(IntPtr jsValue, byte[] byteValue, int length)
        {
            // Pins byteValue and passes length unchanged; OpenHarmonyJSArrayBuffer.SetValue calls
            // this only after checking that the array length equals the buffer length, for example
            // 16 bytes into a 16-byte buffer.
            fixed (byte* v = byteValue)
            {
                SetValueToArrayBuffer(jsValue, v, length);
            }
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern unsafe IntPtr CreateIntArray(int* pArray, int length);

        public static unsafe IntPtr ToIntArray(int[] array)
        {
            // A null managed array maps to IntPtr.Zero instead of a JavaScript array, while an
            // empty array still goes through fixed, which yields a null pointer with length 0.
            if (array == null)
                return IntPtr.Zero;
            
            fixed (int* v = array)
            {
                return CreateIntArray(v, array.Length);
            }
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern unsafe IntPtr CreateBooleanArray(bool* pArray, int length);

        public static unsafe IntPtr ToBooleanArray(bool[] array)
        {
            // Same null rule as ToIntArray: null gives IntPtr.Zero and no native call is made.
            if (array == null)
                return IntPtr.Zero;

            fixed (bool* v = array)
            {
                return CreateBooleanArray(v, array.Length);
            }
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern unsafe IntPtr CreateInt64Array(long* pArray, int length);

        public static unsafe IntPtr ToInt64Array(long[] array)
        {
            // Same null rule as ToIntArray; each element is read natively as a 64-bit signed value
            // through the pinned pointer.
            if (array == null)
                return IntPtr.Zero;

            fixed (long* v = array)
            {
                return CreateInt64Array(v, array.Length);
            }
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern unsafe IntPtr CreateDoubleArray(double* pArray, int length);

        public static unsafe IntPtr ToDoubleArray(double[] array)
        {
            // Same null rule as ToIntArray; an empty array reaches CreateDoubleArray as a null
            // pointer with length 0.
            if (array == null)
                return IntPtr.Zero;

            fixed (double* v = array)
            {
                return CreateDoubleArray(v, array.Length);
            }
        }

        /// <summary>
        /// Unlike the numeric converters, this does not check for null, so array must be non-null.
        /// The JavaScript array is created at its final length first, then index i is filled with a
        /// new UTF-8 string handle for array[i]; for three strings, indexes 0, 1 and 2 are set in
        /// order.
        /// </summary>
        public static IntPtr ToStringArray(string[] array)
        {
            int arrayLength = array.Length;
            IntPtr jsArray = CreateArrayWithLength(arrayLength);

            for (int i = 0; i < arrayLength; i++)
            {
                IntPtr jsValue = CreateStringUTF8(array[i]);
                SetArrayElement(jsArray, i, jsValue);
            }

            return jsArray;
        }

        /// <summary>
        /// Each element's current value is resolved from its reference through GetNapiValue, so
        /// both the array and every element must be non-null. The JavaScript array holds the
        /// resolved values, not the references.
        /// </summary>
        public static IntPtr ToObjectArray(OpenHarmonyJSObject[] array)
        {
            int arrayLength = array.Length;
            IntPtr jsArray = CreateArrayWithLength(arrayLength);

            for (int i = 0; i < arrayLength; i++)
            {
                IntPtr jsValue = array[i].GetNapiValue();
                SetArrayElement(jsArray, i, jsValue);
            }

            return jsArray;
        }
    }
}
