/*
 * Declares permission entry points implemented in native code and bound through the attributes to
 * static members of OpenHarmonyPermissionBindingsHelpers in the named header. Results of requests
 * and checks arrive through the two callbacks, each given a permission name.
 * HasUserAuthorizedPermission answers directly.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine.Bindings;

namespace UnityEngine
{
    [NativeHeader("Modules/OpenHarmonyJS/Public/OpenHarmonyPermissionBindingsHelpers.h")]
    [StaticAccessor("OpenHarmonyPermissionBindingsHelpers",StaticAccessorType.DoubleColon)]
    [NativeConditional("PLATFORM_OPENHARMONY")]
    public static class OpenHarmonyPermissionAPI
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern void RequestUserPermissions(string[] permissions, Action<string> onPermissionGranted, Action<string> onPermissionDenied);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern void CheckUserAuthorizedPermission(string permission, Action<string> onPermissionAuthorized, Action<string> onPermissionUnauthorized);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public static extern bool HasUserAuthorizedPermission(string permission);
    }
}
