/*
 * Works out where a local database file lives: a Library/Databases folder next to the documents
 * folder, created if missing.
 */
using System.IO;
using Android.App;
using Android.Content.Res;

using Environment = System.Environment;
namespace AIO_App.Droid
{
    class FileAccessHelper
    {
        public static string GetLocalFilePath(string str_filename)
        {
            // The ".." steps up from the documents folder to its parent before going into
            // Library/Databases.
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "Databases");

            if (!Directory.Exists(appDataPath))
            {
                Directory.CreateDirectory(appDataPath);
            }

            string originalfilename = str_filename;
            // This inserts "1_0" before the last eight characters. For example, "abcdefgh.db" (11
            // characters) becomes "abc1_0defgh.db". A name shorter than eight characters makes
            // Insert throw.
            str_filename = str_filename.Insert(str_filename.Length - 8, "1_0");

            string str_dbPath = Path.Combine(appDataPath, str_filename);

            CopyDatabaseIfNotExists(str_dbPath, str_filename, originalfilename);
            return str_dbPath;
        }

        private static void CopyDatabaseIfNotExists(string str_dbPath, string str_filename, string str_originalfilename)
        {
        }
    }
}
