// Stand-in for the Android launcher: the user taps the app's icon. Android starts the app
// (MainApplication.OnCreate, then MainActivity.OnCreate and its resume), the main thread runs its
// queued work until it is quiet, and then the screen's state is printed: the page stack, the modal
// stack and the popup stack. Then the run ends.
using AIO_App.Droid;
using Android.Host;
using Microsoft.Maui.Controls;
using Mopups.Services;

AndroidHost.Start<MainApplication, MainActivity>();
AndroidHost.RunMainThreadQueue();

Console.WriteLine(AndroidHost.DescribeStacks());
var popups = MopupService.Instance.PopupStack;
Console.WriteLine("POPUPS: " + (popups.Count == 0 ? "(none)" : string.Join(" > ", popups.Select(p => p.GetType().Name))));

// What the screen shows of the first page: its search bar, when it and all that holds it are visible.
Element bar = (AndroidHost.Window?.Page as NavigationPage)?.RootPage.FindByName<View>("sb1");
bool shown = bar != null;
for (; bar is VisualElement view; bar = bar.Parent)
    shown &= view.IsVisible;
Console.WriteLine("SEARCH BAR: " + (shown ? "visible" : "hidden"));
