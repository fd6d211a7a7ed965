// Stand-in for the CommunityToolkit.Maui package (not served by any registry here): the file save dialog.
// There is no user to pick a folder, so the file goes to the folder that the setting ANDROID_SAVE_DIR
// names (default: the user's Documents folder), and `SAVED <full path>` is printed.
namespace CommunityToolkit.Maui.Storage;

public interface IFileSaver
{
    Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
}

public sealed record FileSaverResult(string FilePath, Exception Exception)
{
    public bool IsSuccessful => Exception == null;
}

public sealed class FileSaver : IFileSaver
{
    public static IFileSaver Default { get; } = new FileSaver();

    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
    {
        try
        {
            string folder = Environment.GetEnvironmentVariable("ANDROID_SAVE_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            Directory.CreateDirectory(folder);
            string path = Path.GetFullPath(Path.Combine(folder, Path.GetFileName(fileName)));
            using (var file = File.Create(path))
                await stream.CopyToAsync(file, cancellationToken);
            Console.WriteLine("SAVED " + path);
            return new FileSaverResult(path, null);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("SAVE FAILED " + fileName + ": " + ex.Message);
            return new FileSaverResult(null, ex);
        }
    }
}
