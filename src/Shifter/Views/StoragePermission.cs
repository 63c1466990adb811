/*
 * Adapts PermissionsHelper to MAUI's Permissions.BasePermission. Status is read again from
 * PermissionsHelper on every check. A request completes a TaskCompletionSource from the helper's
 * callback. ReadWriteStoragePermission only swaps the permission list, and every member reads
 * RequiredPermissions through the override.
 */
using AndroidX.Core.App;
using Shifter.DependencyInterface;
using ShifterApp.Platforms.Android.Helpers;

namespace Shifter.Views;

/// <summary>
/// Storage permission from Android 13 on (reading images), checked and requested through PermissionsHelper.
/// </summary>
public class StoragePermission : Permissions.BasePermission
{
    protected virtual string[] RequiredPermissions => PermissionsHelper.StoragePermission_API_33;

    private PermissionStatus Status => PermissionsHelper.IsPermissionsGranted(Platform.AppContext, RequiredPermissions) ? PermissionStatus.Granted : PermissionStatus.Denied;

    public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(Status);

    public override Task<PermissionStatus> RequestAsync()
    {
        if (Status == PermissionStatus.Granted)
            return Task.FromResult(PermissionStatus.Granted);
        var result = new TaskCompletionSource<PermissionStatus>();
        // The state handed to the callback is ignored; the task completes with Status read again
        // at that moment, and TrySetResult keeps a second callback from throwing.
        PermissionsHelper.RequestPermissions(Platform.CurrentActivity, RequiredPermissions, (int)PermissionsHelper.PermissionRequests.REQUEST_STORAGE_DATABASE,
            new Action<PermissionState>(state => result.TrySetResult(Status)));
        return result.Task;
    }

    public override void EnsureDeclared()
    {
    }

    /// <summary>
    /// This returns true if the system asks for a rationale for any one of the required
    /// permissions.
    /// </summary>
    public override bool ShouldShowRationale() => RequiredPermissions.Any(permission => ActivityCompat.ShouldShowRequestPermissionRationale(Platform.CurrentActivity, permission));
}

/// <summary>
/// Storage permission before Android 13 (reading and writing external storage).
/// </summary>
public class ReadWriteStoragePermission : StoragePermission
{
    protected override string[] RequiredPermissions => PermissionsHelper.StoragePermission;
}
