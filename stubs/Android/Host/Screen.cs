// Stand-in for the screen: the part of MAUI's Android handlers that the app's run depends on, without
// drawing anything. The window, the application and every page shown get a handler, so pages are
// "on screen" (they get IsPlatformEnabled and a MauiContext, as on a device). A NavigationPage's handler
// carries out each navigation request at once and reports it finished (IStackNavigation.
// NavigationFinished), as Android's StackNavigationManager does once its fragment transaction is done.
// Alerts are answered through MAUI's hook for platform back-ends, the keyed service
// Func<Page, AlertArguments, Task<bool>> "Microsoft.Maui.Controls.DisplayAlert", supplied by the
// services the screen hands to MAUI (HostServices): it prints `ALERT title: message` and taps accept,
// or cancel when ANDROID_ALERT_ANSWER=cancel.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace Android.Host;

static class Screen
{
    internal const string DisplayAlertKey = "Microsoft.Maui.Controls.DisplayAlert";

    /// <summary>Puts <paramref name="page"/> on screen (gives it a handler) unless it already is.</summary>
    public static void Show(IView page, IMauiContext context)
    {
        if (page is not Page || page.Handler != null)
            return;
        var handler = new PageRenderer();
        handler.SetMauiContext(context);
        handler.SetVirtualView(page);
    }

    /// <summary>The alert dialog: prints it and gives the user's answer (accept unless ANDROID_ALERT_ANSWER=cancel).</summary>
    public static Task<bool> ShowAlert(Page page, AlertArguments alert)
    {
        Console.WriteLine("ALERT " + alert.Title + ": " + alert.Message);
        bool cancel = string.Equals(Environment.GetEnvironmentVariable("ANDROID_ALERT_ANSWER"), "cancel", StringComparison.OrdinalIgnoreCase);
        // An alert with only a cancel button can only be dismissed.
        return Task.FromResult(alert.Accept != null && !cancel);
    }
}

/// <summary>
/// The services MAUI sees through the screen's MauiContexts: the app's own services, plus the alert
/// dialog when the app registered none.
/// </summary>
sealed class HostServices : IServiceProvider, IKeyedServiceProvider
{
    static readonly Func<Page, AlertArguments, Task<bool>> alertDialog = Screen.ShowAlert;

    readonly IServiceProvider inner;

    public HostServices(IServiceProvider inner)
    {
        this.inner = inner;
    }

    public object GetService(Type serviceType) => inner.GetService(serviceType);

    public object GetKeyedService(Type serviceType, object serviceKey)
    {
        object service = (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);
        if (service == null && serviceType == typeof(Func<Page, AlertArguments, Task<bool>>) && Equals(serviceKey, Screen.DisplayAlertKey))
            return alertDialog;
        return service;
    }

    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey)
        ?? throw new InvalidOperationException($"No service for type '{serviceType}' with key '{serviceKey}' has been registered.");
}

/// <summary>The application's handler; its platform object is the Android Application.</summary>
sealed class ApplicationRenderer : ElementHandler<IApplication, object>
{
    static readonly PropertyMapper<IApplication, ApplicationRenderer> mapper = new();

    readonly object platformApplication;

    public ApplicationRenderer(object platformApplication) : base(mapper)
    {
        this.platformApplication = platformApplication;
    }

    protected override object CreatePlatformElement() => platformApplication;
}

/// <summary>The window's handler; its platform object is the activity. Whatever page the window holds is put on screen.</summary>
sealed class WindowRenderer : ElementHandler<IWindow, object>, IWindowHandler
{
    static readonly PropertyMapper<IWindow, WindowRenderer> mapper = new()
    {
        [nameof(IWindow.Content)] = MapContent,
    };

    readonly object activity;

    public WindowRenderer(object activity) : base(mapper)
    {
        this.activity = activity;
    }

    protected override object CreatePlatformElement() => activity;

    static void MapContent(WindowRenderer handler, IWindow window)
    {
        if (window.Content != null)
            Screen.Show(window.Content, handler.MauiContext);
    }
}

/// <summary>
/// A page's handler. Pages shown inside it (tabs, the pages of a navigation stack) go on screen too;
/// for a NavigationPage it carries out navigation requests.
/// </summary>
sealed class PageRenderer : ViewHandler<IView, object>
{
    static readonly PropertyMapper<IView, PageRenderer> mapper = new();

    static readonly CommandMapper<IView, PageRenderer> commands = new()
    {
        [nameof(IStackNavigation.RequestNavigation)] = MapRequestNavigation,
    };

    public PageRenderer() : base(mapper, commands)
    {
    }

    protected override object CreatePlatformView() => new object();

    protected override void ConnectHandler(object platformView)
    {
        var page = (Page)VirtualView;
        page.ChildAdded += OnChildAdded;
        foreach (var child in ((IVisualTreeElement)page).GetVisualChildren().OfType<Page>().ToList())
            Screen.Show(child, MauiContext);
    }

    protected override void DisconnectHandler(object platformView)
    {
        ((Page)VirtualView).ChildAdded -= OnChildAdded;
    }

    void OnChildAdded(object sender, ElementEventArgs e)
    {
        if (e.Element is Page child && MauiContext != null)
            Screen.Show(child, MauiContext);
    }

    static void MapRequestNavigation(PageRenderer handler, IView view, object args)
    {
        var request = (NavigationRequest)args;
        foreach (var page in request.NavigationStack)
            Screen.Show(page, handler.MauiContext);
        ((IStackNavigation)view).NavigationFinished(request.NavigationStack);
    }
}
