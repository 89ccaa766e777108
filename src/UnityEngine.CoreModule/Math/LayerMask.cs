namespace UnityEngine
{
    /// <summary>
    /// Specifies layers: bit n of the mask stands for layer n.
    /// </summary>
    public struct LayerMask
    {
        /// <summary>
        /// value reads and writes this field unchanged. Layer 3 alone is 1 &lt;&lt; 3 = 8.
        /// </summary>
        private int m_Mask;

        /// <summary>
        /// Converts a layer mask value to an integer value.
        /// </summary>
        public int value { get { return m_Mask; } set { m_Mask = value; } }
    }
}
