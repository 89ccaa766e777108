using System;

namespace UnityEngine.Bindings
{
    /// <summary>
    /// Names the native class or accessor whose static members implement the internal calls of the marked type or method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)]
    public class StaticAccessorAttribute : Attribute
    {
        /// <summary>
        /// The native class or accessor.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// How the accessor is joined to the member.
        /// </summary>
        public StaticAccessorType Type { get; }

        /// <summary>
        /// Marks a type or method with its native accessor.
        /// </summary>
        public StaticAccessorAttribute(string name, StaticAccessorType type = StaticAccessorType.Dot)
        {
            // Name is stored unchecked, and null or empty is kept as is.
            Name = name;
            // Type defaults to Dot, so DoubleColon must be passed explicitly, as
            // PreDownloadTexture_Internal does.
            Type = type;
        }
    }
}
