namespace UnityEngine
{
    /// <summary>
    /// Base class for all entities in scenes.
    /// </summary>
    public sealed class GameObject : Object
    {
    }
}
