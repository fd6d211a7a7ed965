using AIO_App.Models;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Serialization;
using Texts = AIO_AppMaui.Resources.Texts;

namespace AIO_App.Helpers
{
    /// <summary>
    /// Imports a dictionary package (zip), as the ZIP branch of ImportPage does: it is unpacked
    /// into Library/Databases/&lt;zip name&gt;/, its stylesheets go to Library/img/css/&lt;zip name&gt;/,
    /// its icons to Library/img/icon/&lt;zip name&gt;/, the files of its img/ folder to Library/img/,
    /// and the dictionaries of its settings.xml are checked for their licence and added to the
    /// app's settings.xml. Opening the new dictionaries is left to the caller.
    /// </summary>
    public class Importer
    {
        private MainViewModel MVM;

        public Importer(MainViewModel mvm)
        {
            MVM = mvm;
        }

        /// <param name="zipPath">The package file.</param>
        /// <param name="zipFileName">Its file name; without the extension it names the dictionaries' folder.</param>
        /// <param name="b_replaceConfirmed">
        /// The user has already agreed to replace the dictionaries of an earlier import into the
        /// same folder (DownloadPopupPage and OfflineImportPage ask before calling). When false
        /// they are asked here (creation_existingDB) and a refusal ends the import.
        /// </param>
        /// <param name="b_keepZip">
        /// The package is the user's own file and is kept when the import fails, as ImportPage
        /// does; otherwise (a downloaded package) it is deleted then.
        /// </param>
        /// <returns>Whether the dictionaries were imported.</returns>
        public async Task<bool> ImportZip(string zipPath, string zipFileName, bool b_replaceConfirmed, bool b_keepZip)
        {
            string str_docFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string str_folderName = zipFileName.Substring(0, zipFileName.LastIndexOf('.'));
            string str_thisFolder = Path.Combine(str_docFolder, "..", "Library", "Databases", str_folderName);

            if (!Directory.Exists(str_thisFolder))
            {
                Directory.CreateDirectory(str_thisFolder);
            }

            // An earlier import into the same folder is replaced: its settings entries are removed
            // (closing their connections) and its files deleted.
            if (Directory.GetFiles(str_thisFolder).Length > 0)
            {
                List<Database> oldDatabases = MVM.databaseModel.databases.DbList.Where(x => x.Folder == str_folderName).ToList();

                if (!b_replaceConfirmed && oldDatabases.Count > 0)
                {
                    string str_oldDbs = string.Empty;
                    foreach (Database oldDb in oldDatabases)
                    {
                        str_oldDbs += oldDb.Name + Environment.NewLine;
                    }

                    if (!await Application.Current.MainPage.DisplayAlert(Texts.alert_message, string.Format(Texts.creation_existingDB, str_oldDbs), Texts.alert_ok, Texts.alert_cancel))
                    {
                        return false;
                    }
                }

                foreach (var db in oldDatabases)
                {
                    MVM.databaseModel.RemoveDatabase(db);
                }
                ClearFolder(str_thisFolder);
            }

            try
            {
                new FastZip().ExtractZip(zipPath, str_thisFolder, null);
            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.error_import, Texts.alert_ok);
                return false;
            }

            // Every dictionary of the package gets the folder and its licence state (a licence
            // without "Active" needs registration and leaves the dictionary switched off).
            Databases databases;
            try
            {
                using (var fileStream = new FileStream(Path.Combine(str_thisFolder, "settings.xml"), FileMode.Open))
                {
                    databases = (Databases)new XmlSerializer(typeof(Databases)).Deserialize(fileStream);
                }

                for (int i = 0; i < databases.DbList.Count; i++)
                {
                    databases.DbList[i].Folder = str_folderName;
                    databases.DbList[i] = MVM.databaseModel.CheckInitialActivation(databases.DbList[i]);
                }
            }
            catch
            {
                return await Fail(str_thisFolder, zipPath, b_keepZip, Texts.error_import_lic);
            }

            try
            {
                string str_imgFolder = Path.Combine(str_docFolder, "..", "Library", "img");
                string str_cssFolder = Path.Combine(str_imgFolder, "css", str_folderName);
                string str_iconFolder = Path.Combine(str_imgFolder, "icon", str_folderName);
                Directory.CreateDirectory(str_cssFolder);
                Directory.CreateDirectory(str_iconFolder);

                foreach (var file in Directory.GetFiles(str_thisFolder).Where(x => x.EndsWith(".css")))
                {
                    File.Move(file, Path.Combine(str_cssFolder, Path.GetFileName(file)), true);
                }

                // Images the entries link to are relative to Library/img/, so the package's img/
                // folder is merged into it.
                if (Directory.Exists(Path.Combine(str_thisFolder, "img")))
                {
                    MoveDirectory.MoveDir(Path.Combine(str_thisFolder, "img"), str_imgFolder);
                }

                // Dictionaries of one package may share an icon, so it is moved only once, and
                // every dictionary is added.
                foreach (Database item in databases.DbList)
                {
                    if (!string.IsNullOrEmpty(item.Icon) && File.Exists(Path.Combine(str_thisFolder, item.Icon)))
                    {
                        File.Move(Path.Combine(str_thisFolder, item.Icon), Path.Combine(str_iconFolder, item.Icon), true);
                    }
                    MVM.databaseModel.AddNewDatabase(item);
                }

                File.Delete(Path.Combine(str_thisFolder, "settings.xml"));
            }
            catch
            {
                return await Fail(str_thisFolder, zipPath, b_keepZip, Texts.error_import);
            }

            await Application.Current.MainPage.DisplayAlert(Texts.alert_success, Texts.creation_success, Texts.alert_ok);
            return true;
        }

        /// <summary>
        /// Undoes a failed import's files, tells the user and, unless it is to be kept, deletes
        /// the package.
        /// </summary>
        private static async Task<bool> Fail(string str_thisFolder, string zipPath, bool b_keepZip, string str_message)
        {
            ClearFolder(str_thisFolder);
            await Application.Current.MainPage.DisplayAlert(Texts.alert_error, str_message, Texts.alert_ok);

            if (!b_keepZip && File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }
            return false;
        }

        private static void ClearFolder(string str_folder)
        {
            foreach (var file in Directory.GetFiles(str_folder))
            {
                File.Delete(file);
            }
            foreach (var dir in Directory.GetDirectories(str_folder))
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
