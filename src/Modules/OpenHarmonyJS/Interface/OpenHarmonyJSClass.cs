using System;

namespace UnityEngine
{
    /// <summary>
    /// Representation of a JavaScript class.
    /// </summary>
    public class OpenHarmonyJSClass : OpenHarmonyJSBase
    {
        /// <summary>
        /// Constructing a JavaScript class.
        /// </summary>
        /// <param name="exportedName"> The guest's exported name.</param>
        public OpenHarmonyJSClass(String exportedName) : base(exportedName)
        {
        }

        /// <summary>
        /// Calling a static function of the guest and returns no value.
        /// </summary>
        /// <param name="methodName">Method name.</param>
        /// <param name="args">Arguments passed to the JavaScript function.</param>
        public void CallStatic(String methodName, params object[] args)
        {
            // Throws InvalidOperationException if the exported name could not be resolved or the
            // object was disposed.
            CallImpl(methodName, args);
        }

        /// <summary>
        /// Calls a static function of the class and returns a value.
        /// </summary>
        /// <typeparam name="ReturnType">Method Return Type.</typeparam>
        /// <param name="methodName">Method name.</param>
        /// <param name="args">Arguments passed to the JavaScript function.</param>
        public ReturnType CallStatic<ReturnType>(String methodName, params object[] args)
        {
            // The JS return value is converted by ConvertToCSharpValue and cast to ReturnType, so
            // ReturnType must match what that conversion produces.
            return CallImpl<ReturnType>(methodName, args);
        }

        /// <summary>
        /// Gets a static field of this class.
        /// </summary>
        /// <typeparam name="FieldType">Field Type.</typeparam>
        /// <param name="fieldName">Field name.</param>
        public FieldType GetStatic<FieldType>(String fieldName)
        {
            // Reads a named property of the exported object itself, so a "static" field is simply
            // a property on that value.
            return GetImpl<FieldType>(fieldName);
        }

        /// <summary>
        /// Sets a static field of this class.
        /// </summary>
        /// <typeparam name="FieldType">Field Type.</typeparam>
        /// <param name="fieldName">Field name.</param>
        /// <param name="val">The value assigned to the field.</param>
        public bool SetStatic<FieldType>(String fieldName, FieldType val)
        {
            // Returns SetNamedProperty's result; a failed native set comes back as false rather
            // than an exception.
            return SetImpl(fieldName, val);
        }
    }
}
