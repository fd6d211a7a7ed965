namespace AIO_App.Helpers
{
    /// <summary>
    /// One hit in the result list.
    /// </summary>
    public class SearchResult
    {
        /// <summary>
        /// The key as stored (uKey.k).
        /// </summary>
        public string str_Result { get; set; }

        /// <summary>
        /// The normalised key (uKey.n).
        /// </summary>
        public string str_NormResult { get; set; }

        /// <summary>
        /// Name of the dictionary the hit comes from.
        /// </summary>
        public string str_DBName { get; set; }

        /// <summary>
        /// Icon path relative to the HTML base folder Library/img/.
        /// </summary>
        public string str_HTMLIconPath { get; set; }

        /// <summary>
        /// Absolute icon path, for the list's Image; empty when the hit has no icon.
        /// </summary>
        public string str_IconPath { get; set; }

        /// <summary>
        /// The text shown in the list.
        /// </summary>
        public string str_DisplayedResult => str_Result;

        public Color TextColor { get; set; }

        public SearchResult(string result, string normResult, string iconPath, string dbName, Color textColor)
        {
            str_Result = result;
            str_NormResult = normResult;
            str_HTMLIconPath = iconPath;
            str_DBName = dbName;
            TextColor = textColor;

            str_IconPath = string.IsNullOrEmpty(iconPath)
                ? string.Empty
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "img", iconPath);
        }
    }
}
