// Stand-in for Android.Content.PM: the configuration-change flags an activity handles itself and the
// result of a permission request. Values as in the Android SDK.
namespace Android.Content.PM;

[Flags]
public enum ConfigChanges
{
    Orientation = 0x80,
    ScreenSize = 0x400,
}

public enum Permission
{
    Denied = -1,
    Granted = 0,
}
