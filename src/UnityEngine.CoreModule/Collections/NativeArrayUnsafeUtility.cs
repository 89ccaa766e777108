namespace Unity.Collections.LowLevel.Unsafe
{
    /// <summary>
    /// Low-level access to a NativeArray's native buffer.
    /// </summary>
    public static class NativeArrayUnsafeUtility
    {
        /// <summary>
        /// Gets the address of the NativeArray's native buffer.
        /// </summary>
        public static unsafe void* GetUnsafePtr<T>(NativeArray<T> nativeArray) where T : unmanaged
        {
            // The array arrives by value, but the copy shares m_Buffer, so writes through this
            // pointer reach the caller's array.
            return nativeArray.m_Buffer;
        }
    }
}
