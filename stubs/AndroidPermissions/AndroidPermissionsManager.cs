// Stand-in for the Android runtime permissions plugin (global AndroidPermissionsManager,
// AndroidPermissionCallback): a desktop process has no runtime permissions to ask for, so every
// permission counts as granted and a request reports each one granted at once.
using System;

public class AndroidPermissionCallback
{
    readonly Action<string> onGranted;
    readonly Action<string> onDenied;

    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
    {
        onGranted = onGrantedCallback;
        onDenied = onDeniedCallback;
    }

    public virtual void OnPermissionGranted(string permissionName) { if (onGranted != null) onGranted(permissionName); }
    public virtual void OnPermissionDenied(string permissionName) { if (onDenied != null) onDenied(permissionName); }
}

public static class AndroidPermissionsManager
{
    public static bool IsPermissionGranted(string permissionName) { return true; }

    public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
    {
        foreach (var name in permissionNames) callback.OnPermissionGranted(name);
    }
}
