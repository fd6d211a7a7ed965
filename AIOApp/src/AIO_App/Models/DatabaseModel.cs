/*
 * Keeps the list of installed dictionary databases in an XML settings file under the app's
 * Library/Databases folder, and holds one open SQLite connection for each entry that is active and
 * usable. The constructor loads or creates the settings and then opens connections. The selection
 * methods switch entries' Active flag, save the settings and call UpdateConnections, which closes
 * connections for inactive entries and opens missing ones. On Android an entry is opened only if
 * its encrypted ActivationReq names it and carries "false"; entries carrying "true" are gathered
 * and shown in a RegisterListPopupPage. Searches normalise the term with RemoveAccents and query
 * the uKey table of every open connection, while entry lookups read uEnt rows, decrypt them for
 * encrypted databases and prefix each row with an HTML icon tag.
 */
using AIO_App.Helpers;
using Microsoft.Maui.Devices;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Application = Microsoft.Maui.Controls.Application;
using IOPath = System.IO.Path;
using Texts = AIO_AppMaui.Resources.Texts;

namespace AIO_App.Models
{
    public class DatabaseModel
    {
        /// <summary>
        /// Main view model; its TextColor is given to every SearchResult, and it is passed on to
        /// the registration popup.
        /// </summary>
        MainViewModel MVM;

        /// <summary>
        /// Deserialised settings; each entry's Active flag decides whether a connection is kept for
        /// it. SerializeSettings writes it back to settings.xml.
        /// </summary>
        public Databases databases;
        /// <summary>
        /// Open connections, one SQLiteDatabase each; methods match them to settings entries by
        /// str_Name or by str_Db, depending on the method.
        /// </summary>
        public List<SQLiteDatabase> SQLiteConnections;

        /// <summary>
        /// Matches any run of whitespace, so a normalised term can be squeezed to one word.
        /// </summary>
        readonly string str_RegExWhitespace = @"\s+";

        /// <summary>
        /// Backing field for SearchResult_ScrollToDestinationItem.
        /// </summary>
        private SearchResult jumpToItem;

        /// <summary>
        /// Settings must be loaded before OpenConnections runs, because OpenConnections reads
        /// databases.DbList.
        /// </summary>
        public DatabaseModel(MainViewModel mVM)
        {
            this.SQLiteConnections = new List<SQLiteDatabase>();
            this.LoadSettings();
            this.OpenConnections();

            this.MVM = mVM;
        }

        /// <summary>
        /// Reads settings.xml from MyDocuments/../Library/Databases and creates the folder first if
        /// needed. When no file exists it writes an empty Databases, so the next start and
        /// SerializeSettings find a valid file.
        /// </summary>
        private void LoadSettings()
        {
            var str_Path = IOPath.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "Databases");

            var xmlSerializer = new XmlSerializer(typeof(Databases));

            if (!Directory.Exists(str_Path))
            {
                Directory.CreateDirectory(str_Path);
            }

            if (!File.Exists(IOPath.Combine(str_Path, "settings.xml")))
            {
                // An empty DbList rather than null, so later Count and foreach calls work on a
                // fresh install.
                this.databases = new Databases { DbList = new List<Database>()};
                var writer = new StreamWriter(IOPath.Combine(str_Path, "settings.xml"));
                xmlSerializer.Serialize(writer, this.databases);
                writer.Close();
            }
            else
            {
                var fileStream = new FileStream(IOPath.Combine(str_Path, "settings.xml"), FileMode.Open);
                this.databases = (Databases)xmlSerializer.Deserialize(fileStream);
                fileStream.Close();
            }
        }

        /// <summary>
        /// Appends and saves at once; the new entry gets a connection only on the next
        /// OpenConnections or UpdateConnections pass.
        /// </summary>
        public void AddNewDatabase(Database newDatabase)
        {
            this.databases.DbList.Add(newDatabase);
            this.SerializeSettings();
        }

        /// <summary>
        /// Opens Folder/DB.db, reads the uAct table and copies the k value of its first row into
        /// LicenseInfo. First throws when uAct has no rows.
        /// </summary>
        public Database CheckActivationRequirement(Database checkDB)
        {
            var str_Path = IOPath.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "Databases");

            var _connection = new SQLiteConnection(IOPath.Combine(IOPath.Combine(str_Path, checkDB.Folder, checkDB.DB + ".db")), true);
            var chk = _connection.Query<uAct>($"select * from uAct");

            var lic = chk.First();
            checkDB.LicenseInfo = lic.k;
            return checkDB;
        }


        /// <summary>
        /// Fills LicenseInfo, decrypts it and requires the text before the first '∑' to equal the
        /// entry's DB or Name, else throws. ActivationReq is then set to the encrypted "DB∑false"
        /// (usable) or "DB∑true" (needs registration). Example: DB "abc" and license text
        /// "abc∑Active" give "abc∑false"; off iOS, without "Active" it gives "abc∑true" and Active
        /// false.
        /// </summary>
        public Database CheckInitialActivation(Database checkDB)
        {
            checkDB = CheckActivationRequirement(checkDB);

            var licInfo = Crypto.Decrypt(checkDB.LicenseInfo, "CRYPTO_KEY_PLACEHOLDER");
            // Split runs on the whole decrypted text; the Contains checks below also look at the
            // whole text, not only the part after '∑'.
            if (licInfo.Split('∑').First() != checkDB.DB && licInfo.Split('∑').First() != checkDB.Name)
            {
                throw new Exception("Wrong License-Info");
            }

            //Wenn iPhone dann immer aktiviert für Vollversion
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                if (licInfo.Contains("Active"))
                {
                    checkDB.ActivationReq = Crypto.Encrypt(checkDB.DB + "∑" + "false", "CRYPTO_KEY_PLACEHOLDER");
                }
                else
                {
                    checkDB.ActivationReq = Crypto.Encrypt(checkDB.DB + "∑" + "false", "CRYPTO_KEY_PLACEHOLDER");
                }
            }
            else if (licInfo.Contains("Active"))
            {
                checkDB.ActivationReq = Crypto.Encrypt(checkDB.DB + "∑" + "false", "CRYPTO_KEY_PLACEHOLDER");
            }
            else
            {
                // "true" is what OpenConnections and UpdateConnections on Android read as "queue
                // for registration".
                checkDB.ActivationReq = Crypto.Encrypt(checkDB.DB + "∑" + "true", "CRYPTO_KEY_PLACEHOLDER");
                checkDB.Active = false;
            }

            return checkDB;
        }

        /// <summary>
        /// Closes and drops the connection whose str_Db matches, but only if the entry is active.
        /// Then it removes the entry from the list and saves. The empty catch absorbs the exception
        /// First throws when no such connection is open.
        /// </summary>
        public void RemoveDatabase(Database removeDB)
        {
            if (removeDB.Active)
            {
                try
                {
                    this.SQLiteConnections.Where(x => x.str_Db == removeDB.DB).First().connection.Close();
                    this.SQLiteConnections.Remove(this.SQLiteConnections.Where(x => x.str_Db == removeDB.DB).First());
                }
                catch
                {
                }
            }

            // Removes the given instance from the list, which is why DeleteDatabaseData passes the
            // list's own entries here.
            this.databases.DbList.Remove(removeDB);

            this.SerializeSettings();
        }

        /// <summary>
        /// Deletes a database folder with every entry that shares it, after the user confirms in an
        /// alert listing their names. It returns the user's answer, and nothing is changed on
        /// cancel.
        /// </summary>
        public async Task<bool> DeleteDatabaseData(Database removeDB)
        {
            var str_Path = IOPath.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "Databases");

            var names = string.Empty;
            // The selection pages pass a clone, so the list's own entry is the one removed.
            var removeDBs = new List<Database>() { this.databases.DbList.Where(x => x.DB == removeDB.DB && x.Folder == removeDB.Folder).First() };

            // Entries in one folder share its files, so all of them go. Example: folder F holds A
            // and B; removing A gives removeDBs [A, B] and names "A\nB\n".
            foreach (var db in this.databases.DbList)
            {
                if (db.Folder == removeDB.Folder)
                {
                    names += db.Name + Environment.NewLine;

                    // Skips the entry already taken from the list above, so it is not added twice.
                    if (db.Name != removeDB.Name)
                    {
                        removeDBs.Add(db);
                    }
                }
            }

            var confirm = await Application.Current.MainPage.DisplayAlert(Texts.alert_confirm, Texts.confirm_delete + names, Texts.alert_yes, Texts.alert_cancel);

            if (confirm)
            {
                // Recursive delete removes the .db files and anything else in the folder.
                Directory.Delete(IOPath.Combine(str_Path, removeDB.Folder), true);

                try
                {
                    // Walks backwards so RemoveAt does not shift entries still to be visited.
                    for (int i = this.SQLiteConnections.Count - 1; i >= 0; i--)
                    {
                        foreach (var rDB in removeDBs)
                        {
                            if (rDB.Name == this.SQLiteConnections[i].str_Name)
                            {
                                this.SQLiteConnections[i].connection.Close();
                                this.SQLiteConnections.RemoveAt(i);
                                // Leaves the inner loop once this connection is gone, because
                                // index i no longer points at it.
                                break;
                            }
                        }
                    }
                }
                catch
                {
                }

                // These connections are already closed, so RemoveDatabase's own lookup finds none
                // and its catch absorbs that; it still removes each entry and saves.
                foreach (var rDB in removeDBs)
                {
                    this.RemoveDatabase(rDB);
                }
            }

            return confirm;
        }

        /// <summary>
        /// Clears History first, then overwrites settings.xml with the current list. Every change
        /// to Active flags or to the list reaches disk through here.
        /// </summary>
        public void SerializeSettings()
        {
            History.ClearHistory();

            var str_Path = IOPath.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "Databases");

            var xmlSerializer = new XmlSerializer(typeof(Databases));
            var writer = new StreamWriter(IOPath.Combine(str_Path, "settings.xml"));

            xmlSerializer.Serialize(writer, this.databases);
            writer.Close();
        }

        /// <summary>
        /// Opens a connection for each active entry when none is open yet; if any are open, it
        /// hands over to UpdateConnections. Entries that fail a check or fail to open are set
        /// inactive in memory only, since this method does not save.
        /// </summary>
        public void OpenConnections()
        {
            var dbs2Register = new List<Database>();

            var str_Path = IOPath.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "Databases");

            if (this.databases.DbList.Count > 0)
            {
                if (this.SQLiteConnections.Count > 0)
                {
                    // Already-open connections must not be opened again, so the reconciling pass
                    // is used instead.
                    this.UpdateConnections();
                    return;
                }
                else
                {
                    foreach (var db in this.databases.DbList)
                    {
                        if (db.Active)
                        {
                            // Only Android checks ActivationReq; other platforms open every active
                            // entry.
                            if (DeviceInfo.Platform == DevicePlatform.Android)
                            {
                                if (!String.IsNullOrEmpty(db.ActivationReq))
                                {
                                    // Example: a decrypted "abc∑false" splits into ["abc",
                                    // "false"], which passes the name check and goes on to open.
                                    var actReq = Crypto.Decrypt(db.ActivationReq, "CRYPTO_KEY_PLACEHOLDER").Split('∑');

                                    if (actReq[0] != db.DB && actReq[0] != db.Name)
                                    {
                                        db.Active = false;
                                        continue;
                                    }
                                    else if (actReq[1] == "true")
                                    {
                                        // Needs registration: the entry is not opened and is
                                        // queued for the popup instead.
                                        db.Active = false;

                                        // Only the first entry of each folder is queued.
                                        if (dbs2Register.Where(x => x.Folder == db.Folder).Any())
                                        {
                                            continue;
                                        }

                                        dbs2Register.Add(db);
                                        continue;
                                    }
                                    else if (actReq[1] == "false")
                                    {
                                    }
                                    else
                                    {
                                        db.Active = false;
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Without an ActivationReq an entry is never opened on
                                    // Android.
                                    db.Active = false;
                                    continue;
                                }
                            }

                            try
                            {
                                // Opens Folder/DB.db and records Name, DB, IconPath and Folder
                                // along with the connection.
                                this.SQLiteConnections.Add(new SQLiteDatabase(db.Name, db.DB, db.IconPath, new SQLiteConnection(IOPath.Combine(str_Path, db.Folder, db.DB + ".db"), true), db.Folder));
                            }
                            catch
                            {
                                // Only this entry is switched off; the loop goes on with the rest.
                                db.Active = false;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }

            if (dbs2Register.Count > 0)
            {
                // PushAsync is not awaited, so this method returns before the popup is shown or
                // closed.
                Mopups.Services.MopupService.Instance.PushAsync(new RegisterListPopupPage(dbs2Register, this, this.MVM));
            }

            // Clears the flag when no entry is active; nothing here ever sets it back to true.
            if (!this.databases.DbList.Where(x => x.Active).Any())
            {
                Settings.Current.b_DatabasesActiveOrExisting = false;
            }
        }

        /// <summary>
        /// Brings SQLiteConnections in line with the Active flags. It closes connections of
        /// inactive entries by Name, runs the same Android ActivationReq checks as OpenConnections,
        /// and opens active entries that have no connection with the same Name.
        /// </summary>
        public void UpdateConnections()
        {
            var b_isOpen = false;
            var dbs2Register = new List<Database>();

            var str_Path = IOPath.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "Databases");

            if (this.databases.DbList.Count > 0)
            {
                foreach (var db in this.databases.DbList)
                {
                    // Reset for each entry, so one match does not carry over to the next entry.
                    b_isOpen = false;

                    if (!db.Active)
                    {
                        // Backwards loop so RemoveAt is safe, and it closes every connection with
                        // this Name, not only the first.
                        for (int i = this.SQLiteConnections.Count - 1; i >= 0; i--)
                        {
                            if (db.Name == this.SQLiteConnections[i].str_Name)
                            {
                                this.SQLiteConnections[i].connection.Close();
                                this.SQLiteConnections.RemoveAt(i);
                            }
                        }
                    }
                    else
                    {
                        if (DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            if (!String.IsNullOrEmpty(db.ActivationReq))
                            {
                                var actReq = Crypto.Decrypt(db.ActivationReq, "CRYPTO_KEY_PLACEHOLDER").Split('∑');

                                if (actReq[0] != db.DB && actReq[0] != db.Name)
                                {
                                    db.Active = false;
                                    continue;
                                }
                                else if (actReq[1] == "true")
                                {
                                    db.Active = false;

                                    if (dbs2Register.Where(x => x.Folder == db.Folder).Any())
                                    {
                                        continue;
                                    }

                                    dbs2Register.Add(db);
                                    continue;
                                }
                                else if (actReq[1] == "false")
                                {
                                }
                                else
                                {
                                    db.Active = false;
                                    continue;
                                }
                            }
                            else
                            {
                                db.Active = false;
                                continue;
                            }
                        }

                        // An existing connection is matched by Name; a match is left open as it
                        // is.
                        foreach (var sqliteDB in this.SQLiteConnections)
                        {
                            if (db.Name == sqliteDB.str_Name)
                            {
                                b_isOpen = true;
                                break;
                            }
                        }

                        if (!b_isOpen)
                        {
                            try
                            {
                                this.SQLiteConnections.Add(new SQLiteDatabase(db.Name, db.DB, db.IconPath, new SQLiteConnection(IOPath.Combine(str_Path, db.Folder, db.DB + ".db"), true), db.Folder));
                            }
                            catch
                            {
                                // As when the connections are first opened, only this entry is switched off.
                                db.Active = false;
                            }
                        }
                    }
                }
            }

            if (dbs2Register.Count > 0)
            {
                Mopups.Services.MopupService.Instance.PushAsync(new RegisterListPopupPage(dbs2Register, this, this.MVM));
            }

            if (!this.databases.DbList.Where(x => x.Active).Any())
            {
                Settings.Current.b_DatabasesActiveOrExisting = false;
            }
        }

        /// <summary>
        /// Turns on exactly the entries whose (SourceLan, TargetLan) pair lies in the cross product
        /// of the two lists. Example: sources [de, en] and targets [fr] switch on de→fr and en→fr
        /// and switch off everything else. It then saves and reconciles connections.
        /// </summary>
        public void SelectDatabasesByLanguage(List<string> str_srcLan, List<string> str_tarLan)
        {
            foreach (var db in this.databases.DbList)
            {
                db.Active = false;
            }

            for (int i = 0; i < str_srcLan.Count; i++)
            {
                for (int j = 0; j < str_tarLan.Count; j++)
                {
                    foreach (var db in this.databases.DbList)
                    {
                        if (db.SourceLan == str_srcLan[i] && db.TargetLan == str_tarLan[j])
                        {
                            db.Active = true;
                        }
                    }
                }
            }

            this.SerializeSettings();
            this.UpdateConnections();
        }

        /// <summary>
        /// Same as SelectDatabasesByLanguage, but only SourceLan must be in the list.
        /// </summary>
        public void SelectDatabasesBySrcLang(List<string> str_srcLanList)
        {
            foreach (var db in this.databases.DbList)
            {
                db.Active = false;
            }

            for (int i = 0; i < str_srcLanList.Count; i++)
            {
                foreach (var db in this.databases.DbList)
                {
                    if (db.SourceLan == str_srcLanList[i])
                    {
                        db.Active = true;
                    }
                }
            }

            this.SerializeSettings();
            this.UpdateConnections();
        }

        /// <summary>
        /// With both lists empty the current selection is kept unchanged; an empty list on one side
        /// means that side is not filtered.
        /// </summary>
        public void SelectFilteredDatabases(List<string> str_srcLanList, List<string> str_tarLanList)
        {
            if (str_srcLanList.Count == 0 && str_tarLanList.Count == 0)
                return;

            if (str_srcLanList.Count == 0)
                this.SelectDatabasesByTarLang(str_tarLanList);
            else if (str_tarLanList.Count == 0)
                this.SelectDatabasesBySrcLang(str_srcLanList);
            else
                this.SelectDatabasesByLanguage(str_srcLanList, str_tarLanList);
        }

        /// <summary>
        /// Same as SelectDatabasesBySrcLang, but it matches TargetLan.
        /// </summary>
        public void SelectDatabasesByTarLang(List<string> str_tarLanList)
        {
            foreach (var db in this.databases.DbList)
            {
                db.Active = false;
            }

            for (int i = 0; i < str_tarLanList.Count; i++)
            {
                foreach (var db in this.databases.DbList)
                {
                    if (db.TargetLan == str_tarLanList[i])
                    {
                        db.Active = true;
                    }
                }
            }

            this.SerializeSettings();
            this.UpdateConnections();
        }

        /// <summary>
        /// Names of active entries, each followed by a newline; an empty string if none are active.
        /// </summary>
        public string GetActiveDatabases()
        {
            var activeDatabases = string.Empty;

            foreach (var db in this.databases.DbList)
            {
                if (db.Active)
                {
                    activeDatabases += db.Name + Environment.NewLine;
                }
            }

            return activeDatabases;
        }

        /// <summary>
        /// Looks at every entry, active or not.
        /// </summary>
        public bool DBExistsForSrcLan(string s_srcLan)
        {
            if (this.databases.DbList.FindIndex(x => x.SourceLan == s_srcLan) >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool DBExistsForTarLan(string s_tarLan)
        {
            if (this.databases.DbList.FindIndex(x => x.TargetLan == s_tarLan) >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Set by Search to the first sorted result whose normalised text starts with the
        /// normalised first search word, or null when there is none.
        /// </summary>
        public SearchResult SearchResult_ScrollToDestinationItem { get => jumpToItem; set => jumpToItem = value; }



        /// <summary>
        /// Runs on a thread-pool task. AND mode is used only when b_and is set and the term has a
        /// space, and it wins over b_or; a term with no space always gets BasicSearch. Results are
        /// sorted by str_Result before the scroll target is picked.
        /// </summary>
        public Task<ObservableCollection<SearchResult>> Search(string str_word, bool b_and, bool b_or)
        {
            return Task.Run(() =>
            {
                ObservableCollection<SearchResult> query = new ObservableCollection<SearchResult>();
                var str_scrollto = string.Empty;

                if (b_and && str_word.Contains(' '))
                {
                    query = this.AndSearch(str_word);
                    // In AND and OR mode the scroll target is the normalised first word; in basic
                    // mode it is the whole term, normalised and with whitespace removed.
                    str_scrollto = RemoveAccents(str_word.Split(' ')[0]);
                }
                else if (b_or && str_word.Contains(' '))
                {
                    query = this.OrSearch(str_word);
                    str_scrollto = RemoveAccents(str_word.Split(' ')[0]);
                }
                else
                {
                    query = this.BasicSearch(str_word);
                    str_word = Regex.Replace(this.RemoveAccents(str_word), this.str_RegExWhitespace, "");
                    str_scrollto = str_word;
                }

                query = new ObservableCollection<SearchResult>(query.OrderBy(res => res.str_Result));

                if (query.Count == 0)
                {
                    this.SearchResult_ScrollToDestinationItem = null;
                    return query;
                }

                try
                {
                    // First throws when no result matches, and the catch turns that into null.
                    this.SearchResult_ScrollToDestinationItem = query.Where(x => x.str_NormResult.StartsWith(str_scrollto)).First();
                }
                catch
                {
                    this.SearchResult_ScrollToDestinationItem = null;
                }

                return query;
            });
        }


        /// <summary>
        /// Normalises the term and queries column n of uKey in every open connection. Each row
        /// becomes a SearchResult built from its k and n, plus the database's icon and name and
        /// MVM.TextColor.
        /// </summary>
        public ObservableCollection<SearchResult> BasicSearch(string str_word)
        {
            ObservableCollection<SearchResult> sR = new ObservableCollection<SearchResult>();
            var query = new List<uKey>();

            bool b_substringSearch = false;
            // A leading '%' or '*' asks for a substring search; it is dropped before normalisation,
            // which would keep it as a literal character.
            if (str_word.StartsWith("%") || str_word.StartsWith("*"))
            {
                b_substringSearch = true;
                str_word = str_word.Substring(1);
            }

            str_word = Regex.Replace(this.RemoveAccents(str_word), this.str_RegExWhitespace, "");

            foreach (var db in this.SQLiteConnections)
            {
                // Terms under three characters after normalisation match only a whole key or a
                // whole '$'-separated segment of it. Example: "AB" becomes "AB", "AB$%", "%$AB$%"
                // and "%$AB", so keys that merely begin with AB are not returned.
                if (str_word.Length < 3)
                    query = db.connection.Query<uKey>("select * from uKey where " +
                        "n like ? " +
                        "OR n like ? " +
                        "OR n like ? " +
                        "OR n like ?",
                        str_word,
                        str_word + "$%",
                        "%$" + str_word + "$%",
                        "%$" + str_word);
                else
                    if (db.b_WildcardSearch || b_substringSearch)
                    query = db.connection.Query<uKey>("select * from uKey where n like ?", "%" + str_word + "%");
                else
                    query = db.connection.Query<uKey>("select * from uKey where n like ?", str_word + "%");

                if (query.Count == 0)
                    continue;

                foreach (var result in query)
                {
                    sR.Add(new SearchResult(result.k, result.n, db.str_Icon, db.str_Name, this.MVM.TextColor));
                }
            }

            return sR;
        }

        /// <summary>
        /// Runs BasicSearch for each space-separated word and concatenates the results, so a key
        /// that matches two words appears twice.
        /// </summary>
        public ObservableCollection<SearchResult> OrSearch(string str_word)
        {
            List<SearchResult> result = new List<SearchResult>();
            string[] str_SearchTerms = str_word.Split(' ');

            foreach (var searchTerm in str_SearchTerms)
            {
                result.AddRange(BasicSearch(searchTerm).ToList());
            }

            return new ObservableCollection<SearchResult>(result);
        }

        /// <summary>
        /// Only the first word goes to SQL as a substring match across all connections. The rest
        /// are applied in memory, keeping results whose str_NormResult contains every other word.
        /// Example: "ABC DEF" fetches keys like %ABC% and then keeps those containing DEF.
        /// </summary>
        public ObservableCollection<SearchResult> AndSearch(string str_word)
        {
            ObservableCollection<SearchResult> operateResults = new ObservableCollection<SearchResult>();
            
            var query = new List<uKey>();
            string[] strarr_searchWords = str_word.Split(' ');

            for (int i = 0; i < strarr_searchWords.Length; i++)
            {
                // Words are normalised one by one but, unlike in BasicSearch, their whitespace is
                // not stripped.
                strarr_searchWords[i] = this.RemoveAccents(strarr_searchWords[i]);
            }

            foreach (var db in this.SQLiteConnections)
            {
                query = db.connection.Query<uKey>("select * from uKey where n like ?", "%" + strarr_searchWords[0] + "%");

                if (query.Count == 0)
                    continue;

                foreach (var result in query)
                {
                    operateResults.Add(new SearchResult(result.k, result.n, db.str_Icon, db.str_Name, this.MVM.TextColor));
                }
            }

            for (int i = 1; i < strarr_searchWords.Count(); i++)
            {
                // The collection is built in each pass, so the lambda reads the current i; a
                // deferred query would read i only after the loop had ended.
                operateResults = new ObservableCollection<SearchResult>(operateResults.Where(x => x.str_NormResult.Contains(strarr_searchWords[i])));
            }

            return operateResults;
        }

        /// <summary>
        /// Normalises text for matching. It drops hyphens and digits, splits accented letters with
        /// FormD and discards the combining marks, expands the listed special letters and
        /// upper-cases the result. Example: "Straße-12" becomes "Straße", then "StraSSe", then
        /// "STRASSE"; "é" becomes "E".
        /// </summary>
        public string RemoveAccents(string text)
        {
            //Replace Hyphen
            text = text.Replace("-", string.Empty);

            //Replace Numbers
            text = Regex.Replace(text, @"[\d-]", string.Empty);

            StringBuilder sb = new StringBuilder();
            foreach (char c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    switch (c)
                    {
                        case 'ß': sb.Append("SS"); break;
                        case 'Æ': case 'æ': sb.Append("AE"); break;
                        case 'Œ': case 'œ': sb.Append("OE"); break;
                        case 'Ĳ': case 'ĳ': sb.Append("IJ"); break;
                        case 'Ø': case 'ø': sb.Append("O"); break;
                        case 'Ł': case 'ł': sb.Append("L"); break;
                        default: sb.Append(c); break;
                    }
                }
            }

            return sb.ToString().ToUpper();
        }

        /// <summary>
        /// Looks up a term in every open connection's uEnt table and returns one HTML fragment per
        /// row. Encrypted rows are decrypted, run through StringReplacer and end with "&lt;br&gt;";
        /// each row is prefixed with the database's icon. No closing tags are added here, unlike in
        /// GetLinkedEntryFromDB and GetEntries.
        /// </summary>
        public List<string> GetLinkedEntry(string str_Term)
        {
            List<uEnt> query;
            List<string> result_list = new();

            foreach (var database in this.SQLiteConnections)
            {
                try
                {
                    // Throws if an open connection has no matching settings entry. The catch then
                    // skips this database and the others are still looked up.
                    var o_database = this.databases.DbList.First(x => x.DB == database.str_Db);

                    query = database.connection.Query<uEnt>("select * from uEnt where k = ?", str_Term);

                    // A second query runs only when the first found nothing and the term has no
                    // '%', which stops the term being wrapped twice.
                    if (query == null || query.Count == 0)
                        if (!str_Term.Contains("%"))
                            query = database.connection.Query<uEnt>("select * from uEnt where k = ?", "%" + str_Term + "%");

                    foreach (var s in query)
                    {
                        string tmpString = string.Empty;

                        if (o_database.Encrypted)
                        {
                            tmpString = Crypto.Decrypt(s.t, "CRYPTO_KEY_PLACEHOLDER");
                            tmpString = StringReplacer.Replace(tmpString) + "<br>";
                        }
                        else
                        {
                            tmpString = s.t;
                        }

                        tmpString = "<img src=\"" + o_database.IconPath + "\"  width=\"24\" height=\"24\" style=\"vertical-align:middle; padding-right:5px\">" + tmpString;
                        result_list.Add(tmpString);
                    }
                }
                catch
                {
                }
            }

            return result_list;
        }


        /// <summary>
        /// Like GetLinkedEntry, but only for the database whose DB equals str_db. For an empty or
        /// unknown str_db, or when it has no open connection (the caught First throws), the result
        /// is just the closing tags.
        /// </summary>
        public List<string> GetLinkedEntryFromDB(string str_Term, string str_db)
        {
            List<uEnt> query;
            var o_database = this.databases.DbList.FirstOrDefault(x => x.DB == str_db);
            List<string> result_list = new();

            if (!String.IsNullOrEmpty(str_db) && o_database != null)
            {
                try
                {
                    var database = this.SQLiteConnections.First(x => x.str_Db == str_db);

                    query = database.connection.Query<uEnt>("select * from uEnt where k = ?", str_Term);

                    if (query == null || query.Count == 0)
                        if (!str_Term.Contains("%"))
                            query = database.connection.Query<uEnt>("select * from uEnt where k = ?", "%" + str_Term + "%");

                    foreach (var s in query)
                    {
                        string tmpString = string.Empty;

                        if (o_database.Encrypted)
                        {
                            tmpString = Crypto.Decrypt(s.t, "CRYPTO_KEY_PLACEHOLDER");
                            tmpString = StringReplacer.Replace(tmpString) + "<br>";
                        }
                        else
                        {
                            tmpString = s.t;
                        }

                        tmpString = "<img src=\"" + o_database.IconPath + "\"  width=\"24\" height=\"24\" style=\"vertical-align:middle; padding-right:5px\">" + tmpString;
                        result_list.Add(tmpString);
                    }
                }
                catch
                { }
            }

            result_list.Add("</body></html>");
            return result_list;
        }

        /// <summary>
        /// Builds the HTML rows for one search result from the connection whose Name equals the
        /// result's database name. Returns null when str_Result is empty. First throws, uncaught,
        /// if that database has no open connection.
        /// </summary>
        public List<string> GetEntries(SearchResult searchResult)
        {
            List<uEnt> query;
            string temp_Result = searchResult.str_Result;
            List<string> results = new();

            if (string.IsNullOrEmpty(temp_Result))
            {
                return null;
            }

            query = this.SQLiteConnections.First(x => x.str_Name == searchResult.str_DBName).connection.Query<uEnt>("select * from uEnt where k = ?", temp_Result);

            if (query == null || query.Count == 0)
                if (!searchResult.str_Result.Contains("%"))
                {
                    query = this.SQLiteConnections.First(x => x.str_Name == searchResult.str_DBName).connection.Query<uEnt>("select * from uEnt where k = ?", "%" + temp_Result + "%");
                }

            foreach (var s in query)
            {
                string tmpString = string.Empty;

                // The Encrypted flag is looked up by Name in the settings for each row.
                if (this.databases.DbList.First(x => x.Name == searchResult.str_DBName).Encrypted)
                {
                    tmpString = Crypto.Decrypt(s.t, "CRYPTO_KEY_PLACEHOLDER");
                    tmpString = StringReplacer.Replace(tmpString) + "<br>";
                }
                else
                {
                    tmpString = s.t;
                }
                // The icon comes from the search result itself, not from the settings entry.
                tmpString = "<img src=\"" + searchResult.str_HTMLIconPath + "\"  width=\"24\" height=\"24\" style=\"vertical-align:middle; padding-right:5px\">" + tmpString;
                results.Add(tmpString);
            }
            // Closing tags end the list, so the returned rows finish the HTML document.
            results.Add("</body></html>");
            return results;
        }

        /// <summary>
        /// Builds one stylesheet link for each open connection whose settings entry names a CSS
        /// file; the result is empty when none do. Example: Folder "f" and CSS "main" give href
        /// "css/f/main.css". First throws if a connection's Name has no settings entry.
        /// </summary>
        public string GetStyleSheets()
        {
            var result = string.Empty;

            foreach (var db in this.SQLiteConnections)
            {
                var currentDb = this.databases.DbList.First(x => x.Name == db.str_Name);

                if (!string.IsNullOrEmpty(currentDb.CSS))
                {
                    result += @"<link rel=""stylesheet"" href=""";
                    result += IOPath.Combine("css", currentDb.Folder, currentDb.CSS + ".css");
                    result += @""">";
                }
            }

            return result;
        }
    }
}
