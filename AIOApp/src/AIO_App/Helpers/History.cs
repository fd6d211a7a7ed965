using System.Collections.ObjectModel;

namespace AIO_App.Helpers
{
    /// <summary>
    /// The entries opened since the last change of dictionaries or search mode, newest first.
    /// </summary>
    public static class History
    {
        public static ObservableCollection<HistoryItem> HistoryItems { get; } = new ObservableCollection<HistoryItem>();

        public static void AddToHistory(HistoryItem item)
        {
            HistoryItems.Insert(0, item);
        }

        public static void ClearHistory()
        {
            HistoryItems.Clear();
        }
    }

    /// <summary>
    /// One opened entry: a search hit with the text that found it, or a followed link.
    /// </summary>
    public class HistoryItem
    {
        public SearchResult Result { get; }

        /// <summary>
        /// The search text that produced Result; empty for a link.
        /// </summary>
        public string SearchText { get; }

        /// <summary>
        /// True for a search hit, false for a followed link (see LinkItem).
        /// </summary>
        public bool b_SearchResult { get; }

        /// <summary>
        /// The followed link; null for a search hit.
        /// </summary>
        public LinkHistoryItem LinkItem { get; }

        /// <param name="unusedFlag">Every caller passes false; nothing reads it.</param>
        public HistoryItem(SearchResult result, string searchText, bool b_SearchResult, bool unusedFlag, LinkHistoryItem link = null)
        {
            Result = result;
            SearchText = searchText;
            this.b_SearchResult = b_SearchResult;
            LinkItem = link;
        }
    }

    /// <summary>
    /// A followed entry link: the linked term (Url) and the dictionary it names, empty for any
    /// (Book).
    /// </summary>
    public class LinkHistoryItem
    {
        public string Book { get; }
        public string Url { get; }

        public LinkHistoryItem(string book, string url)
        {
            Book = book;
            Url = url;
        }
    }
}
