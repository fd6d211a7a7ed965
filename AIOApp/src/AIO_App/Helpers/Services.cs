namespace AIO_App.Helpers
{
    // Platform services, registered by the platform head and fetched through DependencyService.

    /// <summary>
    /// The shop list ShopDB.xml.
    /// </summary>
    public interface IShopStream
    {
        Stream Get();
    }

    /// <summary>
    /// Base URL of the shop's info pages.
    /// </summary>
    public interface IBaseUrl
    {
        string Get();
    }

    /// <summary>
    /// Base URL of a dictionary's impressum page in the given folder.
    /// </summary>
    public interface IBaseUrlImpressum
    {
        string Get(string dbPath);
    }

    /// <summary>
    /// Copies the default dictionary icon data.png into the given folder.
    /// </summary>
    public interface ICopyDefaultIcon
    {
        void CopyDefaultIcon(string path);
    }

    /// <summary>
    /// The app's documents folder.
    /// </summary>
    public interface IDocuments
    {
        string Get();
    }

    /// <summary>
    /// Downloads one dictionary package into Documents/Download and reports the result through
    /// OnFileDownloaded.
    /// </summary>
    public interface IDownloadDB
    {
        event EventHandler<DownloadEventArgs> OnFileDownloaded;

        bool b_downloading { get; set; }

        /// <summary>
        /// Progress in percent, 0 to 100.
        /// </summary>
        int i_progress { get; set; }

        /// <summary>
        /// Name of the dictionary being downloaded.
        /// </summary>
        string str_name { get; set; }

        void DownloadFile(string url);
    }

    /// <summary>
    /// Address of the help page.
    /// </summary>
    public interface IHelpUrl
    {
        string Get();
    }

    /// <summary>
    /// File type filter for picking images.
    /// </summary>
    public interface IImageType
    {
        string Get();
    }

    /// <summary>
    /// Short notices (toasts).
    /// </summary>
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }

    /// <summary>
    /// The licence server's public key LCPUBK.xml.
    /// </summary>
    public interface IPubKeyStream
    {
        Stream Get();
    }
}
