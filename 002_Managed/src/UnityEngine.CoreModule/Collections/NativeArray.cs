using System;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    /// <summary>
    /// An array in native memory, whose buffer the engine reads and writes directly.
    /// </summary>
    public unsafe struct NativeArray<T> : IDisposable where T : unmanaged
    {
        internal void* m_Buffer;
        internal int m_Length;

        /// <summary>
        /// Creates a NativeArray of the given length, its elements cleared.
        /// </summary>
        public NativeArray(int length)
        {
            int byteLength = length * sizeof(T);
            m_Buffer = (void*)Marshal.AllocHGlobal(byteLength);
            m_Length = length;
            for (int i = 0; i < byteLength; i++)
                ((byte*)m_Buffer)[i] = 0;
        }

        /// <summary>
        /// Number of elements in the NativeArray.
        /// </summary>
        public int Length { get { return m_Length; } }

        /// <summary>
        /// Gets or sets the element at the given index.
        /// </summary>
        public T this[int index]
        {
            get { return ((T*)m_Buffer)[index]; }
            set { ((T*)m_Buffer)[index] = value; }
        }

        /// <summary>
        /// Frees the native buffer.
        /// </summary>
        public void Dispose()
        {
            Marshal.FreeHGlobal((IntPtr)m_Buffer);
            m_Buffer = null;
            m_Length = 0;
        }
    }
}
