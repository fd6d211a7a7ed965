// Stand-in for the app's folders on the device, as MAUI Essentials' FileSystem gives them. On Android the
// app's files folder (/data/data/<app>/files) is both FileSystem.AppDataDirectory and .NET's MyDocuments,
// and it always exists; its siblings hold the cache and the shared preferences. Here MyDocuments is
// $HOME/Documents, so the app's data folder is $HOME: files in $HOME/Documents, cache in $HOME/cache,
// preferences in $HOME/shared_prefs. Create() makes the files folder exist, as installing the app does.
using Microsoft.Maui.Storage;

namespace Android.Host;

sealed class AndroidFileSystem : IFileSystem
{
    /// <summary>The app's files folder (MyDocuments); it is made to exist, so MyDocuments is never empty.</summary>
    public static string FilesFolder
    {
        get
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>The folder holding the app's files, cache and preferences folders.</summary>
    public static string DataFolder => Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(FilesFolder));

    public string AppDataDirectory => FilesFolder;

    public string CacheDirectory
    {
        get
        {
            string path = Path.Combine(DataFolder, "cache");
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult(new Android.Content.Res.AssetManager().Open(filename));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(Android.Content.Res.AssetManager.Root, filename)));
}
