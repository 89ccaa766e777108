using System;

namespace UnityEngine.Bindings
{
    /// <summary>
    /// Names the native condition under which the marked type is bound.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)]
    public class NativeConditionalAttribute : Attribute
    {
        /// <summary>
        /// The native condition.
        /// </summary>
        public string Condition { get; }

        /// <summary>
        /// Marks a type or member with its native condition.
        /// </summary>
        public NativeConditionalAttribute(string condition)
        {
            // Stored unchecked, so null or empty reaches readers of Condition as given. Only one
            // may mark a target, since AllowMultiple is unset.
            Condition = condition;
        }
    }
}
