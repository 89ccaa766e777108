// Stand-in for OpenHarmony's permission service behind the engine (not rebuilt): a device whose user grants the
// permissions that a test or the example names in Granting and refuses the others; it remembers what was granted.
using System;
using System.Collections.Generic;

namespace EngineStandIn
{
    /// <summary>
    /// The device's permission service, bound to UnityEngine.OpenHarmonyPermissionAPI.
    /// </summary>
    public static class OpenHarmonyPermissionBindingsHelpers
    {
        /// <summary>
        /// The permissions that the user grants when asked.
        /// </summary>
        public static readonly HashSet<string> Granting = new HashSet<string>();

        /// <summary>
        /// The permissions that the user has granted.
        /// </summary>
        public static readonly HashSet<string> Authorized = new HashSet<string>();

        public static void RequestUserPermissions(string[] permissions, Action<string> onPermissionGranted, Action<string> onPermissionDenied)
        {
            foreach (string permission in permissions)
            {
                if (Granting.Contains(permission))
                {
                    Authorized.Add(permission);
                    onPermissionGranted?.Invoke(permission);
                }
                else
                {
                    onPermissionDenied?.Invoke(permission);
                }
            }
        }

        public static void CheckUserAuthorizedPermission(string permission, Action<string> onPermissionAuthorized, Action<string> onPermissionUnauthorized)
        {
            (HasUserAuthorizedPermission(permission) ? onPermissionAuthorized : onPermissionUnauthorized)?.Invoke(permission);
        }

        public static bool HasUserAuthorizedPermission(string permission)
        {
            return Authorized.Contains(permission);
        }
    }
}
