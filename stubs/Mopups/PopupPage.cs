// Stand-in for the Mopups package (not served by any registry here): the popup page base class.
// Only the members the app uses. There is no screen, so a popup is never drawn; MopupService keeps
// the popup stack and calls these methods in the order a shown and hidden popup gets them.
using System.ComponentModel;
using Mopups.Interfaces;

namespace Mopups.Pages;

public class PopupPage : ContentPage
{
    public static readonly BindableProperty AnimationProperty =
        BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

    public static readonly BindableProperty BackgroundInputTransparentProperty =
        BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);

    public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
        BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

    /// <summary>The animation the popup would play when shown and hidden (nothing is drawn here).</summary>
    public IPopupAnimation Animation
    {
        get => (IPopupAnimation)GetValue(AnimationProperty);
        set => SetValue(AnimationProperty, value);
    }

    public bool BackgroundInputTransparent
    {
        get => (bool)GetValue(BackgroundInputTransparentProperty);
        set => SetValue(BackgroundInputTransparentProperty, value);
    }

    public bool CloseWhenBackgroundIsClicked
    {
        get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
        set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
    }

    protected virtual void OnAppearingAnimationBegin() { }
    protected virtual void OnAppearingAnimationEnd() { }
    protected virtual void OnDisappearingAnimationBegin() { }
    protected virtual void OnDisappearingAnimationEnd() { }

    protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;
    protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;
    protected virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;
    protected virtual Task OnDisappearingAnimationEndAsync() => Task.CompletedTask;

    /// <summary>A tap on the background around the popup; true means the popup closes.</summary>
    protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

    // ---- called by MopupService ----

    bool appeared, appearedThroughWindow;
    Element host;

    internal async Task ShowAsync()
    {
        AttachToHost();
        OnAppearingAnimationBegin();
        await OnAppearingAnimationBeginAsync();
        // In a window that belongs to the application, MAUI's own path (OnAppearing and the Appearing
        // event); otherwise the page's OnAppearing alone.
        appearedThroughWindow = Window?.Parent != null;
        if (appearedThroughWindow)
            SendAppearing();
        else
            OnAppearing();
        appeared = true;
        OnAppearingAnimationEnd();
        await OnAppearingAnimationEndAsync();
    }

    internal async Task HideAsync()
    {
        OnDisappearingAnimationBegin();
        await OnDisappearingAnimationBeginAsync();
        if (appeared)
        {
            if (appearedThroughWindow)
                SendDisappearing();
            else
                OnDisappearing();
            appeared = false;
        }
        if (host != null)
            host.PropertyChanged -= OnHostPropertyChanged;
        OnDisappearingAnimationEnd();
        await OnDisappearingAnimationEndAsync();
    }

    // A shown popup has a platform view, so its alerts go out at once: without it MAUI keeps them
    // until a navigation that never comes to a popup. The popup lies over the app's root page; with
    // that page as its parent (unless it has one) it shares the page's window (DisplayAlert) and
    // navigation (Navigation.PushAsync). The parent stays after the popup is popped.
    void AttachToHost()
    {
        IsPlatformEnabled = true;
        if (Parent == null)
        {
            host = FindHost();
            if (host != null)
                Parent = host;
        }
        // A popup pushed before the root page is in a window (the App constructor does that) gets the
        // window when the root page does: MAUI hands a window down only to a page's own children.
        if (host is Page && Parent == host)
        {
            host.PropertyChanged -= OnHostPropertyChanged;
            host.PropertyChanged += OnHostPropertyChanged;
        }
    }

    void OnHostPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == WindowProperty.PropertyName && Parent == host && Window != ((Page)host).Window)
        {
            Parent = null;
            Parent = host;
        }
    }

    static Element FindHost()
    {
        var app = Application.Current;
        if (app == null)
            return null;
        if (app.Windows.Count > 0)
            return (Element)app.Windows[0].Page ?? app.Windows[0];
        return app.MainPage;
    }
}
