// Stand-in for Microsoft.Maui.MauiAppCompatActivity, the Android-only base of the app's main activity.
// As on Android, OnCreate creates the app's window from the MAUI application (IApplication.CreateWindow
// with an activation state whose MauiContext is a new window scope of the app's services) and gives the
// window its handler, which puts its page on screen. The activity's later lifecycle steps drive the
// window as MAUI's Android lifecycle hooks do: post-create → Created, resume → Activated,
// pause → Deactivated.
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui;

public class MauiAppCompatActivity : Android.Content.Context
{
    IWindow window;
    bool active;

    /// <summary>The window this activity shows (null before OnCreate).</summary>
    public IWindow MauiWindow => window;

    protected virtual void OnCreate(Bundle savedInstanceState)
    {
        var platformApplication = MauiApplication.Current;
        var application = platformApplication?.Application;
        if (application == null)
            return;

        var scope = platformApplication.MauiApp.Services.CreateScope();
        var context = new MauiContext(new HostServices(scope.ServiceProvider));
        foreach (var service in context.Services.GetServices<IMauiInitializeScopedService>())
            service.Initialize(context.Services);

        window = application.CreateWindow(new ActivationState(context));
        var handler = new WindowRenderer(this);
        handler.SetMauiContext(context);
        handler.SetVirtualView(window);
    }

    protected virtual void OnResume()
    {
        if (window != null && !active)
        {
            active = true;
            window.Activated();
        }
    }

    protected virtual void OnPause()
    {
        if (window != null && active)
        {
            active = false;
            window.Deactivated();
        }
    }

    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
    }

    // The steps Android takes when it starts the activity.
    internal void PerformCreate(Bundle savedInstanceState)
    {
        OnCreate(savedInstanceState);
        window?.Created();
    }

    internal void PerformResume() => OnResume();

    internal void PerformPause() => OnPause();
}
