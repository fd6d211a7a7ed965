using System.Text;
using AIO_App.Droid;
using AIO_App.Models;
using Android.Host;
using Mopups.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AIO_App.Tests;

// Starts the app as the launcher does (stubs/Android's start sequence) in a fresh HOME, and keeps
// what the app prints (ALERT, TOAST, OPEN, SAVED lines).
public static class TestApp
{
    static readonly StringBuilder printed = new();
    static readonly object gate = new();

    static TestApp()
    {
        var original = Console.Out;
        Console.SetOut(new Tee(original));
    }

    public static string Home { get; private set; }
    public static string Library => Path.Combine(Home, "Library");
    public static string Printed { get { lock (gate) return printed.ToString(); } }

    /// <summary>A new, empty HOME; the stand-in settings are cleared.</summary>
    public static string NewHome()
    {
        Home = Directory.CreateTempSubdirectory("aio-home-").FullName;
        Environment.SetEnvironmentVariable("HOME", Home);
        foreach (var name in new[] { "ANDROID_IDIOM", "ANDROID_PICK", "ANDROID_CLIPBOARD", "ANDROID_ALERT_ANSWER", "ANDROID_ID", "ANDROID_SAVE_DIR", "ANDROID_NETWORK" })
            Environment.SetEnvironmentVariable(name, null);
        return Home;
    }

    /// <summary>Taps the app icon: starts the app in the current HOME (a new one when none is set).</summary>
    public static MainViewModel Start(bool newHome = true)
    {
        if (newHome || Home == null)
            NewHome();
        MopupService.Instance.PopAllAsync(false).Wait();
        lock (gate) printed.Clear();
        AndroidHost.Start<MainApplication, MainActivity>();
        return (MainViewModel)Microsoft.Maui.Controls.Application.Current.BindingContext;
    }

    public static NavigationPage Nav => (NavigationPage)AndroidHost.Window.Page;
    public static IReadOnlyList<Page> Pages => Nav.Navigation.NavigationStack;
    public static IReadOnlyList<Mopups.Pages.PopupPage> Popups => MopupService.Instance.PopupStack;

    /// <summary>Runs the main thread until nothing more is queued.</summary>
    public static void Settle() => AndroidHost.RunMainThreadQueue();

    /// <summary>Runs the main thread until the condition holds; fails the test if it never does.</summary>
    public static void WaitFor(Func<bool> condition, string what, int timeoutMilliseconds = 30000)
    {
        Assert.True(AndroidHost.RunUntil(condition, timeoutMilliseconds), "timed out waiting for " + what + "\n" + Printed);
        Settle();
    }

    /// <summary>Taps the named button of a page, as the user's tap raises its Clicked.</summary>
    public static void Tap(Element page, string buttonName)
    {
        var button = page.FindByName<Button>(buttonName);
        Assert.NotNull(button);
        button.SendClicked();
        Settle();
    }

    /// <summary>Does what the user does on the main thread; waits until the search it starts has replaced the results.</summary>
    public static List<string> Searched(MainViewModel mvm, Action userAction)
    {
        var before = mvm.SearchResults;
        AndroidHost.RunOnMainThread(() => { userAction(); return Task.CompletedTask; });
        WaitFor(() => mvm.SearchResults != before, "the search");
        return mvm.SearchResults.Select(r => r.str_Result + "@" + r.str_DBName).ToList();
    }

    /// <summary>Types the text into MainPage's search bar (the search runs as the user types); the hits as result@dictionary.</summary>
    public static List<string> Type(MainViewModel mvm, string text) => Searched(mvm, () =>
    {
        var bar = Pages[0].FindByName<SearchBar>("sb1");
        bar.Text = "";
        bar.Text = text;
    });

    /// <summary>Raises the view's tap gesture as a tap on it does (TapGestureRecognizer.SendTapped is internal).</summary>
    public static void TapView(View view)
    {
        var recognizer = view.GestureRecognizers.OfType<TapGestureRecognizer>().Single();
        typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(recognizer, [view, null]);
        Settle();
    }

    sealed class Tee(TextWriter inner) : TextWriter
    {
        public override Encoding Encoding => inner.Encoding;
        public override void Write(char value) { lock (gate) printed.Append(value); inner.Write(value); }
        public override void Write(string value) { lock (gate) printed.Append(value); inner.Write(value); }
        public override void WriteLine(string value) { lock (gate) printed.Append(value).Append('\n'); inner.WriteLine(value); }
    }
}
