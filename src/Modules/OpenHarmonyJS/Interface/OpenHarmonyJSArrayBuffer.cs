using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{

    /// <summary>
    /// The ArrayBuffer object is used to represent a raw binary data buffer.
    /// </summary>
    public class OpenHarmonyJSArrayBuffer : IDisposable
    {
        /// <summary>
        /// Zero is the "empty" state: with length 0 no JS buffer or reference is ever created.
        /// </summary>
        private int m_DataLength = 0;
        private IntPtr m_ArrayBufferData = IntPtr.Zero;
        private IntPtr m_NapiRef = IntPtr.Zero;

        /// <summary>
        /// Constructing a new empty buffer object with the given length.
        /// </summary>
        public OpenHarmonyJSArrayBuffer(int length)
        {
            // An empty buffer keeps m_NapiRef at IntPtr.Zero, and GetValue then returns null.
            if (length == 0)
                return;

            m_DataLength = length;
            m_ArrayBufferData = OpenHarmonyJSAPI.CreateArrayBuffer(m_DataLength);
            // GetValue and SetValue re-resolve the buffer through this reference. They never use
            // m_ArrayBufferData.
            m_NapiRef = OpenHarmonyJSAPI.CreateNapiReference(m_ArrayBufferData);
        }

        /// <summary>
        /// Constructing a buffer object with the given data.
        /// </summary>
        public OpenHarmonyJSArrayBuffer(IntPtr napiValue)
        {
            m_ArrayBufferData = napiValue;
            // The length is read once here. Later reads and writes use this cached value, not the
            // live JS length.
            m_DataLength = OpenHarmonyJSAPI.GetArrayBufferLength(m_ArrayBufferData);
            m_NapiRef = OpenHarmonyJSAPI.CreateNapiReference(m_ArrayBufferData);
        }

        /// <summary>
        /// Deconstructing the current buffer object.
        /// </summary>
        ~OpenHarmonyJSArrayBuffer()
        {
            // Dispose is not told to suppress finalization, so this can run after an explicit
            // Dispose. The zeroed reference makes that second call do nothing.
            Dispose();
        }

        /// <summary>
        /// Gets the napi reference id of the buffer object.
        /// </summary>
        public IntPtr GetNapiRef()
        {
            return m_NapiRef;
        }

        /// <summary>
        /// Gets the napi value of the buffer object.
        /// </summary>
        public IntPtr GetNapiValue()
        {
            return OpenHarmonyJSAPI.GetNapiValueByNapiRef(m_NapiRef);
        }

        /// <summary>
        /// Gets the value of buffer object.
        /// </summary>
        public byte[] GetValue()
        {
            // Empty buffers yield null, not a zero-length array.
            if (m_DataLength == 0)
                return null;

            IntPtr bufferValue = OpenHarmonyJSAPI.GetValueFromArrayBuffer(GetNapiValue());
            if (bufferValue == IntPtr.Zero)
                return null;

            // The bytes are copied out, so the returned array does not track later changes to the
            // JS buffer.
            byte[] byteArray = new byte[m_DataLength];
            Marshal.Copy(bufferValue, byteArray, 0, m_DataLength);

            return byteArray;
        }

        /// <summary>
        /// Sets the value of the buffer object.
        /// </summary>
        public void SetValue(byte[] dataValue)
        {
            // A size mismatch is ignored with no error. A null dataValue throws
            // NullReferenceException here.
            if (dataValue.Length != m_DataLength)
                return;

            OpenHarmonyJSAPI.SetValueToArrayBuffer(GetNapiValue(), dataValue, m_DataLength);
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        public void Dispose()
        {
            if (m_NapiRef != IntPtr.Zero)
                OpenHarmonyJSAPI.DeleteNapiReference(m_NapiRef);
            
            // Clearing the handle makes Dispose idempotent. Afterwards GetNapiValue resolves from
            // IntPtr.Zero.
            m_NapiRef = IntPtr.Zero;
        }
    }
}
