namespace UnityEngine
{
    /// <summary>
    /// Representation of 3D vectors and points.
    /// </summary>
    public struct Vector3
    {
        /// <summary>
        /// X component of the vector.
        /// </summary>
        public float x;

        /// <summary>
        /// Y component of the vector.
        /// </summary>
        public float y;

        /// <summary>
        /// Z component of the vector.
        /// </summary>
        public float z;

        /// <summary>
        /// Creates a new vector with given x, y, z components.
        /// </summary>
        public Vector3(float x, float y, float z)
        {
            // Components are copied as given, with no check for NaN or infinity. A default Vector3
            // is (0, 0, 0).
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
