/*
 * Holds a JavaScript value through an N-API reference and lets derived classes such as
 * OpenHarmonyJSClass call its functions and read or write its properties by name. The reference is
 * made either from a value looked up by exported name or from a raw value handle. Every call, get
 * and set passes that stored reference to OpenHarmonyJSAPI, converting arguments and results
 * through OpenHarmonyJSHelper. Dispose deletes the reference and zeroes it, after which the Impl
 * methods throw.
 */
using System;

namespace UnityEngine
{
    /// <summary>
    /// Base class of all OpenHarmonyJS classes
    /// </summary>
    public class OpenHarmonyJSBase : IDisposable
    {
        const String failInstantiateMsg = "OpenHarmonyJS Object was not successfully instantiated.";

        /// <summary>
        /// Zero means construction failed or Dispose has run; each Impl method checks this before
        /// calling into native code.
        /// </summary>
        protected IntPtr m_NapiRef = IntPtr.Zero;

        /// <summary>
        /// Constructing a new OpenHarmonyJSObject
        /// </summary>
        public OpenHarmonyJSBase(String exportedName)
        {
            IntPtr napiValue = OpenHarmonyJSAPI.GetExportedNapiValue(exportedName);
            m_NapiRef = OpenHarmonyJSAPI.CreateNapiReference(napiValue);

            if (m_NapiRef == IntPtr.Zero)
                Debug.LogError("Failed to instantiate OpenHarmonyJS Object with [" + exportedName + "].");
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY.Constructing a new OpenHarmonyJSObject
        /// </summary>
        public OpenHarmonyJSBase(IntPtr napiValue)
        {
            m_NapiRef = OpenHarmonyJSAPI.CreateNapiReference(napiValue);
        }

        /// <summary>
        /// Gets the napi reference id of this object.
        /// </summary>
        public IntPtr GetNapiRef()
        {
            return m_NapiRef;
        }

        /// <summary>
        /// Gets the napi value of this object.
        /// </summary>
        public IntPtr GetNapiValue()
        {
            return OpenHarmonyJSAPI.GetNapiValueByNapiRef(m_NapiRef);
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public void Dispose()
        {
            if (m_NapiRef != IntPtr.Zero)
                OpenHarmonyJSAPI.DeleteNapiReference(m_NapiRef);
            
            m_NapiRef = IntPtr.Zero;


            GC.SuppressFinalize(this);
        }

        public override string ToString()
        {
            return m_NapiRef.ToString();
        }

        protected void CallImpl(String methodName, params object[] args)
        {
            if (m_NapiRef == IntPtr.Zero)
            {
                throw new System.InvalidOperationException(failInstantiateMsg);
            }

            IntPtr[] jsArgv = OpenHarmonyJSHelper.CreateJSArgArray(args);

            // The result handle is discarded, and argc is args.Length, so the helper's array is
            // taken to hold one handle per argument.
            OpenHarmonyJSAPI.CallFunction(m_NapiRef, methodName, args.Length, jsArgv);
        }

        protected ReturnType CallImpl<ReturnType>(String methodName, params object[] args)
        {
            if (m_NapiRef == IntPtr.Zero)
            {
                throw new System.InvalidOperationException(failInstantiateMsg);
            }

            IntPtr[] jsArgv = OpenHarmonyJSHelper.CreateJSArgArray(args);

            IntPtr jsValue = OpenHarmonyJSAPI.CallFunction(m_NapiRef, methodName, args.Length, jsArgv);

            // The cast unboxes or casts whatever the helper returns for typeof(ReturnType), so a
            // result of another type throws InvalidCastException here.
            return (ReturnType)OpenHarmonyJSHelper.ConvertToCSharpValue(typeof(ReturnType), jsValue);
        }

        protected FieldType GetImpl<FieldType>(String fieldName)
        {
            if (m_NapiRef == IntPtr.Zero)
            {
                throw new System.InvalidOperationException(failInstantiateMsg);
            }

            IntPtr jsValue = OpenHarmonyJSAPI.GetNamedProperty(m_NapiRef, fieldName);
            return (FieldType)OpenHarmonyJSHelper.ConvertToCSharpValue(typeof(FieldType), jsValue);
        }

        protected bool SetImpl<FieldType>(String fieldName, FieldType val)
        {
            if (m_NapiRef == IntPtr.Zero)
            {
                throw new System.InvalidOperationException(failInstantiateMsg);
            }

            IntPtr jsValue = OpenHarmonyJSHelper.ConvertToJSValue(val);
            // The native success flag goes back unchanged to SetStatic and any other caller.
            return OpenHarmonyJSAPI.SetNamedProperty(m_NapiRef, fieldName, jsValue);
        }
    }
}
