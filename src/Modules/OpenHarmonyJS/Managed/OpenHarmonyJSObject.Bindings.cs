/*
 * Delegate shapes for callbacks, taking either raw native handles or wrapped JS objects.
 */
using System;


namespace UnityEngine
{
    //Callback Function
    public delegate object NapiCallbackFunc(params IntPtr[] args);
    public delegate object JSCallbackFunc(params OpenHarmonyJSObject[] args);
}
