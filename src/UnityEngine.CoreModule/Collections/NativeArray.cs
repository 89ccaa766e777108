using System.Runtime.InteropServices;

namespace Unity.Collections
{
    /// <summary>
    /// An array in native memory, whose buffer the engine reads and writes directly.
    /// </summary>
    public unsafe struct NativeArray<T> where T : unmanaged
    {
        internal void* m_Buffer;

        /// <summary>
        /// Creates a NativeArray of the given length, its elements cleared.
        /// </summary>
        public NativeArray(int length)
        {
            // For NativeArray<float>(3), this is 3 * 4 = 12 bytes.
            int byteLength = length * sizeof(T);
            m_Buffer = (void*)Marshal.AllocHGlobal(byteLength);
            // AllocHGlobal does not clear memory, so each byte is zeroed here to give cleared
            // elements.
            for (int i = 0; i < byteLength; i++)
                ((byte*)m_Buffer)[i] = 0;
        }

        /// <summary>
        /// Gets or sets the element at the given index.
        /// </summary>
        public T this[int index]
        {
            // The index is not checked and the length is not kept, so callers must stay within 0
            // to length - 1.
            get { return ((T*)m_Buffer)[index]; }
            set { ((T*)m_Buffer)[index] = value; }
        }
    }
}
