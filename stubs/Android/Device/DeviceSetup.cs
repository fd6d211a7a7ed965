// Stand-in for what MAUI's Android build wires up when the app starts: the device's Essentials
// (DeviceInfo, DeviceDisplay, Preferences, FileSystem, FilePicker, Clipboard, Launcher, Browser,
// Connectivity), the main-thread dispatcher, Android's font sizes and the app's files folder. On plain net10.0 Essentials'
// defaults throw; their setters are internal, so they are set by reflection.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Android.Host;

static class DeviceSetup
{
    public static void Install()
    {
        // The app's files folder exists from installation on (an empty MyDocuments would send the app's
        // MyDocuments-relative paths to the working directory).
        _ = AndroidFileSystem.FilesFolder;

        DispatcherProvider.SetCurrent(MainLooper.DispatcherProvider);

        Set(typeof(DeviceInfo), "SetCurrent", new AndroidDeviceInfo());
        Set(typeof(DeviceDisplay), "SetCurrent", new AndroidDeviceDisplay());
        Set(typeof(Preferences), "SetDefault", new AndroidPreferences());
        Set(typeof(FileSystem), "SetCurrent", new AndroidFileSystem());
        Set(typeof(FilePicker), "SetDefault", new AndroidFilePicker());
        Set(typeof(Clipboard), "SetDefault", new AndroidClipboard());
        var launcher = new AndroidLauncher();
        Set(typeof(Launcher), "SetDefault", launcher);
        Set(typeof(Browser), "SetDefault", launcher);
        Set(typeof(Connectivity), "SetCurrent", new AndroidConnectivity());

#pragma warning disable CS0612, CS0618
        DependencyService.Register<IFontNamedSizeService, AndroidFontNamedSizes>();
#pragma warning restore CS0612, CS0618
    }

    static void Set(Type essential, string setter, object implementation)
    {
        var method = essential.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            ?? throw new MissingMethodException(essential.FullName, setter);
        method.Invoke(null, new[] { implementation });
    }
}
