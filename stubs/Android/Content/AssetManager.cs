// Stand-in for Android.Content.Res.AssetManager: the files packed into the app's Assets folder. On a
// device they are inside the APK; here they are the Assets/ folder next to the running program
// (the Android head copies its Assets/ there when it is built).
namespace Android.Content.Res;

public class AssetManager
{
    internal static string Root => Path.Combine(AppContext.BaseDirectory, "Assets");

    /// <summary>Opens the asset <paramref name="fileName"/> (a path relative to the Assets folder) for reading.</summary>
    public Stream Open(string fileName)
    {
        string path = Path.Combine(Root, fileName.Replace('/', Path.DirectorySeparatorChar));
        if (!File.Exists(path))
            throw new FileNotFoundException("No asset named " + fileName + " in " + Root, fileName);
        return File.OpenRead(path);
    }
}
