// Stand-in for what Android does when the user taps the app's icon, shared by the launcher and the
// tests: it creates the app's Application object through its (handle, ownership) constructor, makes it
// Application.Context and calls OnCreate, then creates the main activity and takes it through
// OnCreate(null), post-create and OnResume, and runs the main thread's queued work until it is quiet.
// The calling thread is the app's main thread (whichever thread runs the queue is).
using Android.Runtime;

namespace Android.Host;

public static class AndroidHost
{
    /// <summary>How long the main thread waits for more work before it counts as quiet.</summary>
    public const int QuietMilliseconds = 250;

    public static MauiApplication CurrentApplication { get; private set; }

    public static MauiAppCompatActivity CurrentActivity { get; private set; }

    /// <summary>The window the main activity shows.</summary>
    public static Window Window => CurrentActivity?.MauiWindow as Window;

    /// <summary>Starts the app as Android does and returns the built MauiApp once the start-up work is done.</summary>
    public static MauiApp Start<TApplication, TActivity>()
        where TApplication : MauiApplication
        where TActivity : MauiAppCompatActivity, new()
    {
        using var mainThread = MainLooper.Enter();
        MainLooper.Reset();

        var application = (TApplication)Activator.CreateInstance(typeof(TApplication), (nint)0, JniHandleOwnership.DoNotTransfer);
        CurrentApplication = application;
        Android.App.Application.Context = application;
        application.OnCreate();

        var activity = new TActivity();
        CurrentActivity = activity;
        activity.PerformCreate(null);
        activity.PerformResume();

        RunMainThreadQueue();
        return application.MauiApp;
    }

    /// <summary>
    /// Runs the work queued for the main thread (including await continuations of main-thread code)
    /// until none arrives for <paramref name="quietMilliseconds"/>. The calling thread becomes the main thread.
    /// </summary>
    public static void RunMainThreadQueue(int quietMilliseconds = QuietMilliseconds)
    {
        using var mainThread = MainLooper.Enter();
        while (MainLooper.RunOne(quietMilliseconds))
        {
        }
    }

    /// <summary>Runs the main thread's queued work until <paramref name="condition"/> holds; false if it did not within the timeout.</summary>
    public static bool RunUntil(Func<bool> condition, int timeoutMilliseconds = 30000)
    {
        using var mainThread = MainLooper.Enter();
        var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
        while (!condition())
        {
            int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
            if (left <= 0)
                return false;
            MainLooper.RunOne(Math.Min(left, 20));
        }
        return true;
    }

    /// <summary>Runs the main thread's queued work until <paramref name="task"/> ends, then gives its outcome.</summary>
    public static void Await(Task task, int timeoutMilliseconds = 30000)
    {
        if (!RunUntil(() => task.IsCompleted, timeoutMilliseconds))
            throw new TimeoutException("The task did not finish within " + timeoutMilliseconds + " ms.");
        task.GetAwaiter().GetResult();
    }

    /// <summary>Runs the main thread's queued work until <paramref name="task"/> ends, then gives its result.</summary>
    public static T Await<T>(Task<T> task, int timeoutMilliseconds = 30000)
    {
        Await((Task)task, timeoutMilliseconds);
        return task.Result;
    }

    /// <summary>
    /// Runs <paramref name="work"/> on the main thread, as the app's own event handlers run (its awaits
    /// continue there), runs the queued work until it ends, and gives its outcome.
    /// </summary>
    public static void RunOnMainThread(Func<Task> work, int timeoutMilliseconds = 30000)
    {
        Task task = null;
        MainLooper.Post(() => task = work());
        RunUntil(() => task != null, timeoutMilliseconds);
        Await(task ?? throw new TimeoutException("The main thread did not get to the work."), timeoutMilliseconds);
    }

    /// <summary>
    /// The pages on screen: the window's navigation stack (bottom first; a tabbed page lists its tabs,
    /// the current one marked *) and its modal stack.
    /// </summary>
    public static string DescribeStacks()
    {
        var window = Window;
        var page = window?.Page;
        IEnumerable<Page> pages = page switch
        {
            null => Array.Empty<Page>(),
            NavigationPage navigation => navigation.Navigation.NavigationStack,
            _ => new[] { page },
        };
        var modals = window?.Navigation.ModalStack ?? (IReadOnlyList<Page>)Array.Empty<Page>();
        return "PAGES: " + Describe(pages) + Environment.NewLine + "MODALS: " + Describe(modals);
    }

    static string Describe(IEnumerable<Page> pages)
    {
        var names = pages.Select(Describe).ToList();
        return names.Count == 0 ? "(none)" : string.Join(" > ", names);
    }

    static string Describe(Page page)
    {
        string name = page.GetType().Name;
        if (page is TabbedPage tabs)
            name += "[" + string.Join(", ", tabs.Children.Select(t => t.GetType().Name + (t == tabs.CurrentPage ? "*" : ""))) + "]";
        return name;
    }
}
