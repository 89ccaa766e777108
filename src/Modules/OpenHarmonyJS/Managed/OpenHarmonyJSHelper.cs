/*
 * Converts values in both directions between managed objects and native JS value handles (IntPtr),
 * using OpenHarmonyJSAPI for every read and create. Outbound, CreateJSArgArray passes each
 * argument through ConvertToJSValue, which dispatches on the runtime type and sends arrays to
 * ConvertToJSArray. Inbound, ConvertToCSharpValue picks a reader from the requested Type, and
 * array targets go through ConvertToCSharpArray. That method detects a plain array, a typed array
 * or an ArrayBuffer and builds a managed array whose element type comes from the JS data. All
 * members are static and keep no state between calls.
 */
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class OpenHarmonyJSHelper
    {
        /// <summary>
        /// Output order matches args, one handle per argument; a null argument becomes IntPtr.Zero,
        /// and an unsupported argument type throws before the array is returned.
        /// </summary>
        static public IntPtr[] CreateJSArgArray(object[] args)
        {
            IntPtr[] jsArgs = new IntPtr[args.Length];
            int i = 0;
            foreach(object arg in args)
            {
                jsArgs[i] = ConvertToJSValue(arg);
                i++;
            }
            return jsArgs;
        }

        /// <summary>
        /// The reader is chosen by the requested type, not by the JS value's own type, and the
        /// result is boxed for the caller to cast. Narrow integer types are read as int and then
        /// cast, so in an unchecked context a JS 300 requested as byte becomes 44. Non-primitive
        /// types other than string, the two wrapper types and arrays throw.
        /// </summary>
        public static object ConvertToCSharpValue(Type objType, IntPtr jsValue)
        {
            object csValue = null;
            // IsPrimitive is also true for IntPtr and UIntPtr; they match no branch below and
            // leave csValue null.
            if(objType.IsPrimitive)
            {
                if (objType == typeof(int))
                    csValue = OpenHarmonyJSAPI.GetValueInt(jsValue);
                else if (objType == typeof(bool))
                    csValue = OpenHarmonyJSAPI.GetValueBoolean(jsValue);
                else if (objType == typeof(byte))
                    csValue = (byte)OpenHarmonyJSAPI.GetValueInt(jsValue);
                else if (objType == typeof(sbyte))
                    csValue = (sbyte)OpenHarmonyJSAPI.GetValueInt(jsValue);
                else if (objType == typeof(short))
                    csValue = (short)OpenHarmonyJSAPI.GetValueInt(jsValue);
                else if (objType == typeof(long))
                    csValue = OpenHarmonyJSAPI.GetValueInt64(jsValue);
                else if (objType == typeof(ushort))
                    csValue = (ushort)OpenHarmonyJSAPI.GetValueUInt(jsValue);
                else if (objType == typeof(uint))
                    csValue = OpenHarmonyJSAPI.GetValueUInt(jsValue);
                else if (objType == typeof(ulong))
                    csValue = OpenHarmonyJSAPI.GetValueUInt64(jsValue);
                else if (objType == typeof(float))
                    csValue = (float)OpenHarmonyJSAPI.GetValueDouble(jsValue);
                else if (objType == typeof(double))
                    csValue = OpenHarmonyJSAPI.GetValueDouble(jsValue);
                else if (objType == typeof(char))
                {
                    // Only the first UTF-16 code unit is kept, so "abc" gives 'a'; an empty string
                    // gives '\0'.
                    string charStr = OpenHarmonyJSAPI.GetValueStringUTF8(jsValue);
                    if(charStr.Length == 0)
                        csValue = '\0';
                    else
                        csValue = charStr[0];
                }
            }
            else if (objType == typeof(string))
                csValue = OpenHarmonyJSAPI.GetValueStringUTF8(jsValue);
            else if (objType == typeof(OpenHarmonyJSObject))
                csValue = new OpenHarmonyJSObject(jsValue);
            else if (objType == typeof(OpenHarmonyJSArrayBuffer))
                csValue = new OpenHarmonyJSArrayBuffer(jsValue);
            else if (typeof(Array).IsAssignableFrom(objType))
                csValue = ConvertToCSharpArray(jsValue);
            else
                throw new Exception("OpenHarmonyJSHelper ConvertToCSharpValue Failed! Unknown argument type '" + objType + "'");
            // For an array target this is null when the JS value is neither an array, a typed
            // array nor an ArrayBuffer, or when it is empty.
            return csValue;
        }

        /// <summary>
        /// Dispatch is on the boxed runtime type. Byte, sbyte, short and ushort widen to int. Float
        /// widens to double, so 0.1f arrives in JS as about 0.10000000149011612. Wrapper objects
        /// hand over the handle they already hold.
        /// </summary>
        static public IntPtr ConvertToJSValue(object obj)
        {
            IntPtr jsValue = IntPtr.Zero;

            /* Null IntPtr.Zero(Create a JS "null" as arguement) */
            if (obj == null)
                jsValue = IntPtr.Zero;

            /* Primitive Type */
            else if (obj.GetType().IsPrimitive)
            {
                if(obj is int)//int                         val      Int32
                    jsValue = OpenHarmonyJSAPI.CreateInt((int)obj);
                else if (obj is bool)//Boolean               val
                    jsValue = OpenHarmonyJSAPI.CreateBoolean((bool)obj);
                else if (obj is byte)//byte                  val      Int32
                    jsValue = OpenHarmonyJSAPI.CreateInt((byte)obj);
                else if (obj is sbyte)//sByte               val      Int32
                    jsValue = OpenHarmonyJSAPI.CreateInt((sbyte)obj);
                else if (obj is short)//short               val      Int32
                    jsValue = OpenHarmonyJSAPI.CreateInt((short)obj);
                else if (obj is long)//long                val      BigInt64
                    jsValue = OpenHarmonyJSAPI.CreateInt64((long)obj);
                else if (obj is ushort)//ushort              val      Int32
                    jsValue = OpenHarmonyJSAPI.CreateInt((ushort)obj);
                else if (obj is uint)//uint                val      UInt32
                    jsValue = OpenHarmonyJSAPI.CreateUInt((uint)obj);
                else if (obj is ulong)//ulong               val      BigUInt64
                    jsValue = OpenHarmonyJSAPI.CreateUInt64((ulong)obj);
                else if (obj is float)//float               val      number
                    jsValue = OpenHarmonyJSAPI.CreateDouble((float)obj);
                else if (obj is double)//double              val      number
                    jsValue = OpenHarmonyJSAPI.CreateDouble((double)obj);
                else if (obj is char)//char                val      String(UTF-8 1-byte)
                    jsValue = OpenHarmonyJSAPI.CreateStringUTF8(obj.ToString());
            }
            /* short-cut for string value */
            else if (obj is string)//string              val      String(UTF-8)
                jsValue = OpenHarmonyJSAPI.CreateStringUTF8((string)obj);
            /* short-cut for OpenHarmonyJSObject value */
            else if (obj is OpenHarmonyJSObject)           //Object 
                jsValue = (obj as OpenHarmonyJSObject).GetNapiValue();
            /* short-cut for OpenHarmonyJSCallback value */
            else if (obj is OpenHarmonyJSCallback)           //Object 
                jsValue = (obj as OpenHarmonyJSCallback).GetNapiValue();
            /* short-cut for OpenHarmonyJSArrayBuffer value */
            else if (obj is OpenHarmonyJSArrayBuffer)
                jsValue = (obj as OpenHarmonyJSArrayBuffer).GetNapiValue();
            /* Primitive array */
            else if (obj is Array)
                jsValue = ConvertToJSArray((Array)obj);
            else
                throw new Exception("OpenHarmonyJSHelper CreateJSArgArray Failed! Unknown argument type '" + obj.GetType() +"'");
            // A primitive with no branch, such as an IntPtr, also ends here as IntPtr.Zero, the
            // same as null.
            return jsValue;
        }

        /// <summary>
        /// The checks run in order: plain array, then typed array, then ArrayBuffer, and null is
        /// returned if none matches. The element type follows the JS contents, so a JS array of
        /// numbers yields double[] even when int[] was requested.
        /// </summary>
        public static Array ConvertToCSharpArray(IntPtr jsArray)
        {
            if(OpenHarmonyJSAPI.IsArray(jsArray))
            {
                return JSArrayConvertToCSharpArray(jsArray);
            }
            else if(OpenHarmonyJSAPI.IsTypedArray(jsArray))
            {
                return JSTypedArrayConvertToCSharpArray(jsArray);
            }
            else if(OpenHarmonyJSAPI.IsArrayBuffer(jsArray))
            {
                return JSArrayBufferConvertToCSharpArray(jsArray);
            }
            return null;
        }

        /// <summary>
        /// The element type is taken from the first element alone and applied to every element, so
        /// [1, 2.5] becomes double[] {1, 2.5}. An empty array returns null instead of a zero-length
        /// array.
        /// </summary>
        private static Array JSArrayConvertToCSharpArray(IntPtr jsArray)
        {
            int length = OpenHarmonyJSAPI.GetArrayLength(jsArray);
            if(length <= 0)
                return null;

            var jsNapiValue = OpenHarmonyJSAPI.GetArrayElement(jsArray, 0);//Typeof element
            int jsValueType = OpenHarmonyJSAPI.TypeOf(jsNapiValue);

            // The cast relies on JSType's declaration order matching the integers TypeOf returns
            // (Undefined 0 through Bigint 9); null, undefined, symbol, function and external first
            // elements reach the throw.
            switch((JSType)jsValueType)
            {
                case JSType.Boolean:    return JSArrayToCSharpArray<bool>(jsArray, length);
                case JSType.Number:     return JSArrayToCSharpArray<double>(jsArray, length);
                case JSType.String:     return JSArrayToCSharpArray<string>(jsArray, length);
                // BigInt elements are read through the Int64 reader, including any that would need
                // the unsigned range.
                case JSType.Bigint:     return JSArrayToCSharpArray<Int64>(jsArray, length);
                case JSType.Object:     return JSArrayToCSharpArray<OpenHarmonyJSObject>(jsArray, length);
            }
            throw new Exception("OpenHarmonyJSHelper JSArrayConvertToCSharpArray Failed! Unknow JSType '" + jsValueType + "'");
        }

        /// <summary>
        /// Each element is fetched through its own native call and then unboxed to FieldType;
        /// FieldType must be one of the types ConvertToCSharpValue handles, or the first element
        /// throws.
        /// </summary>
        private static FieldType[] JSArrayToCSharpArray<FieldType>(IntPtr jsArray, int length)
        {
            Type fieldType = typeof(FieldType);
            FieldType[] newArray = new FieldType[length];
            for(int i = 0; i < length; ++i)
            {
                IntPtr jsValue = OpenHarmonyJSAPI.GetArrayElement(jsArray, i);
                newArray[i] = (FieldType)ConvertToCSharpValue(fieldType, jsValue);
            }
            return newArray;
        }

        /// <summary>
        /// Values run 0 to 9 in this order and are compared against TypeOf results.
        /// </summary>
        public enum JSType
        {
            Undefined,
            Null,
            Boolean,
            Number,
            String,
            Symbol,
            Object,
            Function,
            External,
            Bigint,
        }

        /// <summary>
        /// Values run 0 to 10 in this order and are compared against the type code from
        /// GetTypedArrayInfo.
        /// </summary>
        public enum JSTypedArrayType
        {
            Int8Array,
            Uint8Array,
            Uint8ClampedArray,
            Int16Array,
            Uint16Array,
            Int32Array,
            Uint32Array,
            Float32Array,
            Float64Array,
            BigInt64Array,
            BigUint64Array,
        }

        /// <summary>
        /// GetTypedArrayInfo fills the type code, element count, item size and byte offset through
        /// ref, and returns a pointer to the element data. A zero element count returns null.
        /// </summary>
        private static Array JSTypedArrayConvertToCSharpArray(IntPtr jsTypedArray)
        {
            int typedArrayType = 0, itemSize = 0;
            UInt64 length = 0, byteOffet = 0;
            IntPtr arrayBuffer = OpenHarmonyJSAPI.GetTypedArrayInfo(jsTypedArray, ref typedArrayType, ref length, ref itemSize, ref byteOffet);
            if(length == 0)
                return null;
            switch((JSTypedArrayType)typedArrayType)
            {
                case JSTypedArrayType.Int8Array:    return JSTypedArrayToCSharpArray<sbyte>(arrayBuffer, length, itemSize, byteOffet);
                // Uint8ClampedArray stores plain bytes, so it shares the byte path with
                // Uint8Array.
                case JSTypedArrayType.Uint8Array:
                case JSTypedArrayType.Uint8ClampedArray: return JSTypedArrayToCSharpArray<byte>(arrayBuffer, length, itemSize, byteOffet);
                case JSTypedArrayType.Int16Array:   return JSTypedArrayToCSharpArray<Int16>(arrayBuffer, length, itemSize, byteOffet);
                case JSTypedArrayType.Uint16Array:  return JSTypedArrayToCSharpArray<UInt16>(arrayBuffer, length, itemSize, byteOffet);
                case JSTypedArrayType.Int32Array:   return JSTypedArrayToCSharpArray<int>(arrayBuffer, length, itemSize, byteOffet);
                case JSTypedArrayType.Uint32Array:  return JSTypedArrayToCSharpArray<UInt32>(arrayBuffer, length, itemSize, byteOffet);
                case JSTypedArrayType.Float32Array: return JSTypedArrayToCSharpArray<float>(arrayBuffer, length, itemSize, byteOffet);
                case JSTypedArrayType.Float64Array: return JSTypedArrayToCSharpArray<double>(arrayBuffer, length, itemSize, byteOffet);
                case JSTypedArrayType.BigInt64Array: return JSTypedArrayToCSharpArray<Int64>(arrayBuffer, length, itemSize, byteOffet);
                case JSTypedArrayType.BigUint64Array: return JSTypedArrayToCSharpArray<UInt64>(arrayBuffer, length, itemSize, byteOffet);
            }
            throw new Exception("OpenHarmonyJSHelper JSTypedArrayConvertToCSharpArray Failed! Unknow JSTypedArrayType '" + typedArrayType + "'");
        }

        /// <summary>
        /// Copies length × itemSize bytes from native memory into a byte buffer, then reinterprets
        /// them as FieldType elements. For an Int16Array of 3 items with itemSize 2, that is 6
        /// bytes forming 3 shorts. Buffer.BlockCopy requires primitive element types, and every
        /// caller passes one.
        /// </summary>
        private static FieldType[] JSTypedArrayToCSharpArray<FieldType>(IntPtr arrayBuffer, UInt64 length, int itemSize, UInt64 byteOffet)
        {
            byte[] buffer = new byte[length * (UInt64)itemSize];
            // The source pointer must address at least buffer.Length readable bytes.
            Marshal.Copy(arrayBuffer, buffer, 0, buffer.Length);

            FieldType[] newArray = new FieldType[length];
            // The bytes are taken in the platform's byte order with no conversion.
            Buffer.BlockCopy(buffer, 0, newArray, 0, buffer.Length);
            return newArray;
        }

        /// <summary>
        /// Yields a raw byte[] whatever the buffer holds. It returns null for a zero or negative
        /// length and for a null data pointer.
        /// </summary>
        private static Array JSArrayBufferConvertToCSharpArray(IntPtr jsArrayBuffer)
        {
            int length = OpenHarmonyJSAPI.GetArrayBufferLength(jsArrayBuffer);
            if(length <= 0)
                return null;

            IntPtr arrayBuffer = OpenHarmonyJSAPI.GetValueFromArrayBuffer(jsArrayBuffer);
            if(arrayBuffer == IntPtr.Zero)
                return null;

            byte[] buffer = new byte[length];
            Marshal.Copy(arrayBuffer, buffer, 0, length);
            return buffer;
        }
        /// <summary>
        /// Picks a native array builder from the element type. Small integer types widen to an
        /// int[], and char becomes one-character strings. Only string and OpenHarmonyJSObject are
        /// accepted among non-primitive element types.
        /// </summary>
        static public IntPtr ConvertToJSArray(Array array)
        {
            Type elementType = array.GetType().GetElementType();
            if(elementType.IsPrimitive)
            {
                if (elementType == typeof(int))
                    return OpenHarmonyJSAPI.ToIntArray((int[])array);
                else if (elementType == typeof(bool))
                    return OpenHarmonyJSAPI.ToBooleanArray((bool[])array);
                else if (elementType == typeof(byte))
                {
                    int[] intArray = Array.ConvertAll((byte[])array, x => (int)x);
                    return OpenHarmonyJSAPI.ToIntArray(intArray);
                }
                else if (elementType == typeof(sbyte))
                {
                    int[] intArray = Array.ConvertAll((sbyte[])array, x => (int)x);
                    return OpenHarmonyJSAPI.ToIntArray(intArray);
                }
                else if (elementType == typeof(short))
                {
                    int[] intArray = Array.ConvertAll((short[])array, x => (int)x);
                    return OpenHarmonyJSAPI.ToIntArray(intArray);
                }
                else if (elementType == typeof(ushort))
                {
                    int[] intArray = Array.ConvertAll((ushort[])array, x => (int)x);
                    return OpenHarmonyJSAPI.ToIntArray(intArray);
                }
                else if (elementType == typeof(uint))
                {
                    // A uint can exceed int.MaxValue, for example 4000000000, but a double holds
                    // every uint exactly, so these values go through the double builder.
                    double[] doubleArray = Array.ConvertAll((uint[])array, x => (double)x);
                    return OpenHarmonyJSAPI.ToDoubleArray(doubleArray);
                }
                else if (elementType == typeof(long))
                    return OpenHarmonyJSAPI.ToInt64Array((long[])array);
                else if (elementType == typeof(float))
                {
                    // Each float widens to the nearest double, so 0.1f becomes about
                    // 0.10000000149011612.
                    double[] doubleArray = Array.ConvertAll((float[])array, x => (double)x);
                    return OpenHarmonyJSAPI.ToDoubleArray(doubleArray);
                }
                else if (elementType == typeof(double))
                    return OpenHarmonyJSAPI.ToDoubleArray((double[])array);
                else if (elementType == typeof(char))
                {
                    // Each char becomes a one-character string, giving a JS string array.
                    string[] stringArray = Array.ConvertAll((char[])array, x => x.ToString());
                    return OpenHarmonyJSAPI.ToStringArray(stringArray);
                }
            }
            else
            {
                if (elementType == typeof(string))
                    return OpenHarmonyJSAPI.ToStringArray((string[])array);
                else if (elementType == typeof(OpenHarmonyJSObject))
                    return OpenHarmonyJSAPI.ToObjectArray((OpenHarmonyJSObject[])array);
                throw new Exception("OpenHarmonyJSHelper ConvertToJSArray Failed! Unknown array element type '" + elementType + "'");
            }
            // Reached by primitive element types with no branch above, such as ulong[] or
            // IntPtr[].
            throw new Exception("OpenHarmonyJSHelper ConvertToJSArray Failed! Unknown array element type '" + elementType + "'");
        }

    }
}
