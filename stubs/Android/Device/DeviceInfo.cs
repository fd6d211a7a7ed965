// Stand-in for the device as MAUI Essentials describes it (DeviceInfo, DeviceDisplay): an Android phone,
// or a tablet when ANDROID_IDIOM=Tablet; a phone's screen is upright, a tablet's lies on its side.
using Microsoft.Maui.Devices;

namespace Android.Host;

static class DeviceSettings
{
    public static bool IsTablet =>
        string.Equals(Environment.GetEnvironmentVariable("ANDROID_IDIOM"), "Tablet", StringComparison.OrdinalIgnoreCase);
}

sealed class AndroidDeviceInfo : IDeviceInfo
{
    public string Model => DeviceSettings.IsTablet ? "Android tablet" : "Android phone";

    public string Manufacturer => "stand-in";

    public string Name => Model;

    public string VersionString => "14";

    public Version Version => new(14, 0);

    public DevicePlatform Platform => DevicePlatform.Android;

    public DeviceIdiom Idiom => DeviceSettings.IsTablet ? DeviceIdiom.Tablet : DeviceIdiom.Phone;

    public DeviceType DeviceType => DeviceType.Virtual;
}

sealed class AndroidDeviceDisplay : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }

    public DisplayInfo MainDisplayInfo => DeviceSettings.IsTablet
        ? new DisplayInfo(2560, 1600, 2.0, DisplayOrientation.Landscape, DisplayRotation.Rotation90)
        : new DisplayInfo(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);

    // The screen never turns or changes here.
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged
    {
        add { }
        remove { }
    }
}
