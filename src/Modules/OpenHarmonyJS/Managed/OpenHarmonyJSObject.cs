/*
 * Wraps a JS object, found either by exported name or from an existing native value handle. Calls,
 * field reads and writes go to the base class's CallImpl, GetImpl and SetImpl, and the finalizer
 * calls Dispose.
 */
using System;

namespace UnityEngine
{
    public class OpenHarmonyJSObject : OpenHarmonyJSBase
    {
        public OpenHarmonyJSObject(string exportedName) : base(exportedName)
        {
        }

        public OpenHarmonyJSObject(IntPtr napiValue) : base(napiValue)
        {
        }

        ~OpenHarmonyJSObject()
        {
            Dispose();
        }

        public void Call(string methodName, params object[] args)
        {
            CallImpl(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return CallImpl<ReturnType>(methodName, args);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return GetImpl<FieldType>(fieldName);
        }

        public bool Set<FieldType>(string fieldName, FieldType val)
        {
            return SetImpl<FieldType>(fieldName, val);
        }

        /// <summary>
        /// Resolves the stored reference m_NapiRef to a live value handle, then converts it by the
        /// requested type through ConvertToCSharpValue; As&lt;string&gt;() reads the object as a
        /// string.
        /// </summary>
        public ReturnType As<ReturnType>()
        {
            
            IntPtr napiValue = OpenHarmonyJSAPI.GetNapiValueByNapiRef(m_NapiRef);
            
            return (ReturnType)OpenHarmonyJSHelper.ConvertToCSharpValue(typeof(ReturnType), napiValue);
        }
    }
}
