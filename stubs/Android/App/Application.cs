// Stand-in for Android.App.Application: the app's process-wide object. Android creates it before any
// activity and makes it reachable as the static Application.Context; here AndroidHost does that.
using Android.Content;
using Android.Runtime;

namespace Android.App;

public class Application : Context
{
    /// <summary>The application's context (the running Application object), set by the host before OnCreate.</summary>
    public static Context Context { get; internal set; }

    public Application()
    {
    }

    protected Application(nint javaReference, JniHandleOwnership transfer)
    {
    }

    /// <summary>Called once when the app's process starts, before any activity is created.</summary>
    public virtual void OnCreate()
    {
    }
}
