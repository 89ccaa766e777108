using System;

namespace UnityEngine.Bindings
{
    /// <summary>
    /// Marks an internal call whose native side may throw a managed exception.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class NativeThrowsAttribute : Attribute
    {
    }
}
