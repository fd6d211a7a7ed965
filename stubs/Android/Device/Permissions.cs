// Stand-in for the Android build of MAUI Essentials' Permissions, for the permissions the app asks for:
// the user grants them. On plain net10.0 Essentials' own permission classes throw, and Permissions has
// no replaceable implementation, so the Android head's project names this class as `Permissions`
// (a global using alias); its StorageWrite is Essentials' StorageWrite answering as a device does.
using Microsoft.Maui.ApplicationModel;
using Essentials = Microsoft.Maui.ApplicationModel.Permissions;

namespace Android.Host;

public static class AndroidPermissions
{
    public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Essentials.BasePermission, new() =>
        new TPermission().RequestAsync();

    public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Essentials.BasePermission, new() =>
        new TPermission().CheckStatusAsync();

    public class StorageWrite : Essentials.StorageWrite
    {
        public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

        public override Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);

        public override void EnsureDeclared()
        {
        }

        public override bool ShouldShowRationale() => false;
    }
}
