namespace UnityEngine.OpenHarmony
{
    /// <summary>
    /// Permission names as OpenHarmony strings, plus static calls that drop null or empty input
    /// before reaching OpenHarmonyPermissionAPI. Any other string is passed on unchecked.
    /// </summary>
    public struct Permission
    {
        /// <summary>
        /// String constant for the Camera permission. It is required to take pictures and videos.
        /// </summary>
        public const string Camera = "ohos.permission.CAMERA";
        /// <summary>
        /// String constant for the Microphone permission.
        /// </summary>
        public const string Microphone = "ohos.permission.MICROPHONE";
        /// <summary>
        /// String constant for the GPS permission.
        /// </summary>
        public const string FineLocation = "ohos.permission.LOCATION";
        /// <summary>
        /// String constant for the network location permission.
        /// </summary>
        public const string CoarseLocation = "ohos.permission.APPROXIMATELY_LOCATION";
        /// <summary>
        /// Allows an application to read image and video files from external storage.
        /// </summary>
        public const string ExternalImageVideoRead = "ohos.permission.READ_IMAGEVIDEO";
        /// <summary>
        /// Allows an application to write image and video files to external storage.
        /// </summary>
        public const string ExternalImageVideoWrite = "ohos.permission.WRITE_IMAGEVIDEO";
        /// <summary>
        /// Allows an application to read audios from external storage.
        /// </summary>
        public const string ExternalAudioRead = "ohos.permission.READ_AUDIO";
        /// <summary>
        /// Allows an application to write audios to external storage.
        /// </summary>
        public const string ExternalAudioWrite = "ohos.permission.WRITE_AUDIO";
        /// <summary>
        /// Allows an application to read clipboard data.
        /// </summary>
        public const string PasteboardRead = "ohos.permission.READ_PASTEBOARD";

        /// <summary>
        /// Neither callback runs when permission is null or both callbacks are null, because the
        /// call returns before OpenHarmonyPermissionAPI is asked. With only one callback null, null
        /// is passed on for that outcome.
        /// </summary>
        public static void CheckUserAuthorizedPermission(string permission, System.Action<string> onPermissionAuthorized, System.Action<string> onPermissionUnauthorized)
        {
            if (permission == null)
            {
                return;
            }
            if(onPermissionAuthorized == null && onPermissionUnauthorized == null)
            {
                return;
            }
            OpenHarmonyPermissionAPI.CheckUserAuthorizedPermission(permission, onPermissionAuthorized, onPermissionUnauthorized);
        }


        /// <summary>
        /// Query whether the user has authorized the specified permissions.
        /// </summary>
        /// <param name="permission">The name of the permission to query.</param>
        /// <returns>
        /// Whether the user has authorized the specified permissions.
        /// </returns>
        public static bool HasUserAuthorizedPermission(string permission)
        {
            // A null name reads as not authorized, and no query is made.
            if (permission == null)
            {
                return false;
            }
            return OpenHarmonyPermissionAPI.HasUserAuthorizedPermission(permission);
        }

        public static void RequestUserPermission(string permission)
        {
            if (permission == null)
            {
                return;
            }
            // Sent as a one-element array with no callbacks, so the result is not reported back.
            RequestUserPermissions(new [] { permission }, null);
        }

        public static void RequestUserPermissions(string[] permissions)
        {
            // An empty array sends no request. Null elements inside the array are not checked
            // here.
            if(permissions == null || permissions.Length == 0)
            {
                return;
            }
            RequestUserPermissions(permissions, null);
        }

        public static void RequestUserPermission(string permission, PermissionCallbacks callbacks)
        {
            if(permission == null)
            {
                return;
            }
            RequestUserPermissions(new[] { permission }, callbacks);
        }

        public static void RequestUserPermissions(string[] permissions, PermissionCallbacks callbacks)
        {
            if(permissions == null || permissions.Length == 0)
            {
                return;
            }
            // Without callbacks, both handlers are passed as null, so the request is still made
            // but no handler is given for its result.
            if (callbacks == null)
                OpenHarmonyPermissionAPI.RequestUserPermissions(permissions, null, null);
            else
                OpenHarmonyPermissionAPI.RequestUserPermissions(permissions, callbacks.onPermissionGranted, callbacks.onPermissionDenied);
        }
    }
}
