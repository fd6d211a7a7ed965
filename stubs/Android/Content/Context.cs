// Stand-in for Android.Content.Context: what the app reaches through Application.Context — its own
// assets (the Assets/ folder next to the running program), the content resolver and its external
// files folder (under $HOME/Android/files, as /storage/emulated/0/Android/data/<app>/files is on a device).
using Android.Content.Res;

namespace Android.Content;

public class Context
{
    AssetManager assets;
    ContentResolver contentResolver;

    public AssetManager Assets => assets ??= new AssetManager();

    public ContentResolver ContentResolver => contentResolver ??= new ContentResolver();

    /// <summary>The app's folder on external storage, or its subfolder <paramref name="type"/>; created when missing.</summary>
    public Java.IO.File GetExternalFilesDir(string type)
    {
        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        string path = Path.Combine(home, "Android", "files");
        if (!string.IsNullOrEmpty(type))
            path = Path.Combine(path, type);
        Directory.CreateDirectory(path);
        return new Java.IO.File(path);
    }
}
