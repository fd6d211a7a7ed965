// Stand-in for Android's document picker behind MAUI Essentials' FilePicker. What the user picks comes
// from ANDROID_PICK: a list of file paths separated by ':' or ';', one taken per pick, in order; when
// none is left (or the list is empty) the user cancels (null). As on Android, the app gets a copy of the
// picked file in its cache folder, under the picked file's name. A changed ANDROID_PICK, or a new start of
// the app, starts the list again.
using Microsoft.Maui.Storage;

namespace Android.Host;

sealed class AndroidFilePicker : IFilePicker
{
    readonly object gate = new();
    string list;
    int next;

    string NextPick()
    {
        lock (gate)
        {
            string value = Environment.GetEnvironmentVariable("ANDROID_PICK") ?? "";
            if (value != list)
            {
                list = value;
                next = 0;
            }
            string[] picks = value.Split(new[] { ':', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            return next < picks.Length ? picks[next++] : null;
        }
    }

    public Task<FileResult> PickAsync(PickOptions options = null)
    {
        string path = NextPick();
        if (path == null)
            return Task.FromResult<FileResult>(null);
        if (!File.Exists(path))
            throw new FileNotFoundException("ANDROID_PICK names a file that does not exist: " + path, path);

        string copyFolder = Path.Combine(new AndroidFileSystem().CacheDirectory, "picked", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(copyFolder);
        string copy = Path.Combine(copyFolder, Path.GetFileName(path));
        File.Copy(path, copy);
        return Task.FromResult(new FileResult(copy));
    }

    public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
    {
        var picked = await PickAsync(options);
        return picked == null ? null : new[] { picked };
    }
}
