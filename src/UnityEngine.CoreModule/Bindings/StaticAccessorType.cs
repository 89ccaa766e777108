namespace UnityEngine.Bindings
{
    /// <summary>
    /// How a native static accessor is joined to the member that it serves.
    /// </summary>
    public enum StaticAccessorType
    {
        /// <summary>
        /// The default taken by StaticAccessorAttribute when no type is given.
        /// </summary>
        Dot,
        DoubleColon,
    }
}
