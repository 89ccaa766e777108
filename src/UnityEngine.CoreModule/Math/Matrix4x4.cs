namespace UnityEngine
{
    /// <summary>
    /// A standard 4x4 transformation matrix, stored column by column: mRC is the element of row R and column C.
    /// </summary>
    public struct Matrix4x4
    {
        /// <summary>
        /// Column 0.
        /// </summary>
        public float m00, m10, m20, m30;
        /// <summary>
        /// Column 1.
        /// </summary>
        public float m01, m11, m21, m31;
        /// <summary>
        /// Column 2.
        /// </summary>
        public float m02, m12, m22, m32;
        /// <summary>
        /// Column 3.
        /// </summary>
        public float m03, m13, m23, m33;

        /// <summary>
        /// Returns the identity matrix.
        /// </summary>
        public static Matrix4x4 identity
        {
            // Every field not set here stays zero, so only the diagonal is 1. A default Matrix4x4
            // is all zeros, not identity.
            get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; }
        }
    }
}
