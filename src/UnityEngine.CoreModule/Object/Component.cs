namespace UnityEngine
{
    /// <summary>
    /// Base class for everything attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
    }
}
