// Stand-in for the apps Android hands links to (MAUI Essentials' Launcher and Browser): the link is
// printed as `OPEN url`, and it always opens.
using Microsoft.Maui.ApplicationModel;

namespace Android.Host;

sealed class AndroidLauncher : ILauncher, IBrowser
{
    static Task<bool> Open(string target)
    {
        Console.WriteLine("OPEN " + target);
        return Task.FromResult(true);
    }

    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri) => Open(uri.OriginalString);

    public Task<bool> OpenAsync(OpenFileRequest request) => Open(new Uri(request.File.FullPath).AbsoluteUri);

    public Task<bool> TryOpenAsync(Uri uri) => Open(uri.OriginalString);

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open(uri.OriginalString);
}
