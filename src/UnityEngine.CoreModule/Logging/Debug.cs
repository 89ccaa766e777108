using System;

namespace UnityEngine
{
    /// <summary>
    /// Writes messages to the log.
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// Logs a message as an error, to standard error.
        /// </summary>
        public static void LogError(object message)
        {
            // A null message writes an empty line, and any other object writes its ToString().
            Console.Error.WriteLine(message);
        }
    }
}
