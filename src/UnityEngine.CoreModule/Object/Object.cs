using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Base class for all objects the engine can reference.
    /// </summary>
    public class Object
    {
        static int s_LastInstanceID = 0;

        /// <summary>
        /// Interlocked.Increment keeps ids distinct when objects are made on several threads. The
        /// first object gets 1, the next 2.
        /// </summary>
        private readonly int m_InstanceID = Interlocked.Increment(ref s_LastInstanceID);

        /// <summary>
        /// Gets the instance ID of the object, unique while the program runs.
        /// </summary>
        public int GetInstanceID()
        {
            return m_InstanceID;
        }
    }
}
