/*
 * Turns a C# JSCallbackFunc into a JavaScript function: the constructor hands NapiCallback to
 * native code as a callback handle, makes a function from that handle and keeps a reference to it.
 * When NapiCallback runs, it wraps each raw argument in an OpenHarmonyJSObject and returns
 * whatever the user callback returns. Dispose, also run by the finalizer, releases the handle
 * first and then deletes the reference, zeroing each so that a second call does nothing.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Callback of JSObject.
    /// </summary>
    public class OpenHarmonyJSCallback : IDisposable
    {
        private JSCallbackFunc m_JSCallback = null;
        private IntPtr m_NapiRef = IntPtr.Zero;
        private IntPtr m_GCHandle = IntPtr.Zero;

        /// <summary>
        /// Constructing a callback function as JSObject.
        /// </summary>
        public OpenHarmonyJSCallback(JSCallbackFunc callback)
        {
            m_JSCallback = callback;
            // The handle must exist before CreateFunction, which takes it as its only input.
            m_GCHandle = OpenHarmonyJSAPI.AcquireCallbackGCHandle(NapiCallback);
            IntPtr jsCallback = OpenHarmonyJSAPI.CreateFunction(m_GCHandle);
            m_NapiRef = OpenHarmonyJSAPI.CreateNapiReference(jsCallback);
        }

        /// <summary>
        /// Deconstructing the callback object.
        /// </summary>
        ~OpenHarmonyJSCallback()
        {
            Dispose();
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

        object NapiCallback(params IntPtr[] args)
        {
            List<OpenHarmonyJSObject> jsCallbackArgs = new List<OpenHarmonyJSObject>(); 
            // A null argument list counts as zero arguments, so the user callback then receives an
            // empty array, never null.
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    jsCallbackArgs.Add(new OpenHarmonyJSObject(args[i]));
                }
            }

            return m_JSCallback.Invoke(jsCallbackArgs.ToArray());
        }

        public void Dispose()
        {
            if (m_GCHandle != IntPtr.Zero)
                OpenHarmonyJSAPI.ReleaseCallbackGCHandle(m_GCHandle);
            
            m_GCHandle = System.IntPtr.Zero;

            if (m_NapiRef != IntPtr.Zero)
                OpenHarmonyJSAPI.DeleteNapiReference(m_NapiRef);

            m_NapiRef = IntPtr.Zero;
        }
    }
}
