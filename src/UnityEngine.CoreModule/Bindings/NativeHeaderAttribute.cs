using System;

namespace UnityEngine.Bindings
{
    /// <summary>
    /// Names the native header that declares what the marked type or member binds to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method, AllowMultiple = true)]
    public class NativeHeaderAttribute : Attribute
    {
        /// <summary>
        /// The header's path.
        /// </summary>
        public string Header { get; }

        /// <summary>
        /// Marks a type or member with the native header it binds to.
        /// </summary>
        public NativeHeaderAttribute(string header)
        {
            // AllowMultiple lets one target name several headers, one attribute each. The path is
            // stored as given.
            Header = header;
        }
    }
}
