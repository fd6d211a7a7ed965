namespace AIO_App.Helpers
{
    /// <summary>
    /// Result of a download: whether the file was saved, and where.
    /// </summary>
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved { get; }
        public string Path { get; }

        public DownloadEventArgs(bool fileSaved, string path)
        {
            FileSaved = fileSaved;
            Path = path;
        }
    }

    /// <summary>
    /// The server has no file at the download URL.
    /// </summary>
    public class DLFileNotFoundException : Exception
    {
        public DLFileNotFoundException() : base("The file to download was not found on the server.")
        {
        }
    }
}
