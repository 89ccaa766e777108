/*
 * Turns native permission results into events. Its two methods are passed as delegates to the
 * native request, and each raises its event with the permission name; with no subscribers nothing
 * happens.
 */
namespace UnityEngine.OpenHarmony
{
    public class PermissionCallbacks
    {
        public event System.Action<string> PermissionGranted;
        public event System.Action<string> PermissionDenied;

        public PermissionCallbacks() {
        }

        public void onPermissionGranted(string permissionName)
        {
            PermissionGranted?.Invoke(permissionName);
        }

        public void onPermissionDenied(string permissionName)
        {
            PermissionDenied?.Invoke(permissionName);
        }
    }
}
