namespace AIO_App.Helpers
{
    /// <summary>
    /// Post-processes the decrypted entry text of encrypted dictionaries before it is shown
    /// (DatabaseModel.GetEntries, GetLinkedEntry, GetLinkedEntryFromDB).
    /// </summary>
    public static class StringReplacer
    {
        /// <summary>
        /// Nothing in the app says what a shipped dictionary's decrypted text needs replaced, so
        /// the text is returned unchanged; this is the one place to add such replacements.
        /// </summary>
        public static string Replace(string text)
        {
            return text;
        }
    }
}
