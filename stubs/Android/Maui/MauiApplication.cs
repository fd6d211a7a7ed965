// Stand-in for Microsoft.Maui.MauiApplication, the Android-only base of the app's Application class.
// As on Android, OnCreate builds the app (CreateMauiApp), keeps its services, resolves the MAUI
// application (IApplication) and gives it a handler. Before that it sets up the device (Essentials,
// main-thread dispatcher), which MAUI's Android build has ready at that point.
using Android.Host;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui;

public abstract class MauiApplication : Android.App.Application, IPlatformApplication
{
    protected MauiApplication(nint handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    /// <summary>The running app's MauiApplication (set by OnCreate).</summary>
    public static MauiApplication Current { get; private set; }

    /// <summary>The app as built by CreateMauiApp.</summary>
    public MauiApp MauiApp { get; private set; }

    /// <summary>The app's services (application scope).</summary>
    public IServiceProvider Services { get; private set; }

    /// <summary>The MAUI application (the app's App object).</summary>
    public IApplication Application { get; private set; }

    internal IMauiContext ApplicationContext { get; private set; }

    protected abstract MauiApp CreateMauiApp();

    public override void OnCreate()
    {
        DeviceSetup.Install();
        Current = this;
        IPlatformApplication.Current = this;

        MauiApp = CreateMauiApp();
        ApplicationContext = new MauiContext(new HostServices(MauiApp.Services));
        Services = ApplicationContext.Services;
        Application = Services.GetRequiredService<IApplication>();

        var handler = new ApplicationRenderer(this);
        handler.SetMauiContext(ApplicationContext);
        handler.SetVirtualView(Application);

        base.OnCreate();
    }
}
