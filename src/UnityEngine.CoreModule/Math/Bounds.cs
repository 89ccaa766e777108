namespace UnityEngine
{
    /// <summary>
    /// An axis-aligned bounding box.
    /// </summary>
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        /// <summary>
        /// Creates new Bounds with a given center and total size. Bound extents will be half the given size.
        /// </summary>
        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            // Each extent is half the size on its axis: size (4, 2, 0) gives extents (2, 1, 0), so
            // the box spans center ± extents.
            m_Extents = new Vector3(size.x * 0.5f, size.y * 0.5f, size.z * 0.5f);
        }

        /// <summary>
        /// The center of the bounding box.
        /// </summary>
        public Vector3 center { get { return m_Center; } }

        /// <summary>
        /// The extents of the bounding box. This is always half of the size of the Bounds.
        /// </summary>
        public Vector3 extents { get { return m_Extents; } }
    }
}
