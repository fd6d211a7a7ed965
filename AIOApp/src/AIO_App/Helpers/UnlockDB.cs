namespace AIO_App.Helpers
{
    /// <summary>
    /// A dictionary folder waiting for registration, with the names of its dictionaries.
    /// </summary>
    public class UnlockDB
    {
        public string FolderName { get; set; }
        public string NameOne { get; set; }
        public string NameTwo { get; set; }
    }
}
