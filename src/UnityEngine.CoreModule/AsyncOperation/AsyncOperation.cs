namespace UnityEngine
{
    /// <summary>
    /// An operation that the engine runs asynchronously.
    /// </summary>
    public class AsyncOperation
    {
    }
}
