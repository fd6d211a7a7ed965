using SQLite;

namespace AIO_App.Helpers
{
    /// <summary>
    /// An open dictionary: its connection and the names its search results carry.
    /// </summary>
    public class SQLiteDatabase
    {
        public string str_Name { get; set; }
        public string str_Db { get; set; }

        /// <summary>
        /// Icon path relative to the HTML base folder (Database.IconPath).
        /// </summary>
        public string str_Icon { get; set; }

        public SQLiteConnection connection;

        /// <summary>
        /// Match anywhere in the normalised key instead of only at its start.
        /// </summary>
        public bool b_WildcardSearch;

        /// <param name="folder">The database's folder; nothing reads it back.</param>
        public SQLiteDatabase(string name, string db, string iconPath, SQLiteConnection connection, string folder)
        {
            str_Name = name;
            str_Db = db;
            str_Icon = iconPath;
            this.connection = connection;
        }
    }
}
