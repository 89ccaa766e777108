using System;

namespace UnityEngine.Bindings
{
    /// <summary>
    /// Marks a method whose native side may be called from any thread.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ThreadSafeAttribute : Attribute
    {
    }
}
