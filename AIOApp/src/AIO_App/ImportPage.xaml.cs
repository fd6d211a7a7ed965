/*
 * Imports a picked file into the app's database library. A CSV becomes a new SQLite database, with
 * optional CSS, HTML and icon files. A ZIP archive is extracted into a folder named after it and
 * registered from its settings.xml. The pick handlers fill the FileResult fields and mb_isZip, and
 * DBCreationBtn_Clicked reads them to build files under Library/Databases, Library/img/css and
 * Library/img/icon beside the Documents folder. It then registers the entries through
 * MVM.databaseModel, clears the fields and pops the page. Language choices come from LVM, which
 * the popups opened by the language pickers update.
 */
using CommunityToolkit.Maui.Core;
using AIO_App.Helpers;
using AIO_App.Models;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System.Linq;
using System.Runtime;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace AIO_App;

public partial class ImportPage : ContentPage
{
    #region ATTRIBUTES

    /// <summary>
    /// Main picked file, either .csv or .zip; while null, the creation button returns at once
    /// without doing anything.
    /// </summary>
    private FileResult m_fileData;
    /// <summary>
    /// Optional CSS file, used only on the CSV path; null means none was chosen and no .css is
    /// copied.
    /// </summary>
    private FileResult m_cssData;
    /// <summary>
    /// Optional HTML page, used only on the CSV path; when null a small default page is written
    /// instead.
    /// </summary>
    private FileResult m_htmlData;
    /// <summary>
    /// Optional icon, used only on the CSV path; when null the platform default icon is copied into
    /// the icon folder.
    /// </summary>
    private FileResult m_iconData;

    /// <summary>
    /// Reader created anew for each CSV import, disposed by the using block and set to null after a
    /// successful run.
    /// </summary>
    private CsvFileReader m_csvReader;

    /// <summary>
    /// View model passed in by the caller and shared with it; its databaseModel holds the
    /// registered database list that imports add to and check against.
    /// </summary>
    private MainViewModel MVM;
    /// <summary>
    /// Holds the selected source and target languages, which are written into the new Database
    /// record on a CSV import.
    /// </summary>
    private LanguageViewModel LVM;

    /// <summary>
    /// Set by FileSelectBtn_Clicked from the picked file's extension and decides which branch
    /// DBCreationBtn_Clicked runs.
    /// </summary>
    private bool mb_isZip;

    /// <summary>
    /// Matches any run of whitespace, so replacing it with "" turns "a b\tc" into "abc" when the
    /// search key is built.
    /// </summary>
    private readonly string str_RegExWhitespace = @"\s+";

    #endregion

    #region INIT

    /// <summary>
    /// Sets every label from the localized resource texts, adds a help toolbar item, fills the
    /// separator picker and binds the page to the shared MVM and the language pickers to a new LVM.
    /// </summary>
    public ImportPage(MainViewModel mvm)
    {
        InitializeComponent();

        Title = "CSV";
        TitleLabel.Text = AIO_AppMaui.Resources.Texts.import_title;
        FileSelectBtn.Text = AIO_AppMaui.Resources.Texts.import_select;
        DBNameLbl.Text = AIO_AppMaui.Resources.Texts.import_dbname;
        SelectedDBFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
        SelectedCssFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
        SelectedHTMLFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
        SelectedIconFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
        SeperatorLbl.Text = AIO_AppMaui.Resources.Texts.import_csv;
        LanguagesLbl.Text = AIO_AppMaui.Resources.Texts.import_Languages;
        srcLanLbl.Text = AIO_AppMaui.Resources.Texts.import_srcLang;
        tarLanLbl.Text = AIO_AppMaui.Resources.Texts.import_tarLang;
        OptionalLbl.Text = AIO_AppMaui.Resources.Texts.import_optional;
        IconSelectBtn.Text = AIO_AppMaui.Resources.Texts.import_icon;
        CssSelectBtn.Text = AIO_AppMaui.Resources.Texts.import_css;
        HtmlSelectBtn.Text = AIO_AppMaui.Resources.Texts.import_html;
        DBCreationBtn.Text = AIO_AppMaui.Resources.Texts.import_create;

        ToolbarItems.Add(new ToolbarItem()
        {
            Text = AIO_AppMaui.Resources.Texts.menu_help,
            Priority = 0,
            Order = ToolbarItemOrder.Primary,
        });
        // Attaches OpenHelp to the first toolbar item, which is the help item added just above
        // when no other item comes before it.
        ToolbarItems.ElementAt(0).Clicked += OpenHelp;

        // "Tab" is a display label that DBCreationBtn_Clicked maps to '\t'; every other entry is a
        // single character turned into the separator with Convert.ToChar.
        SeperatorPicker.ItemsSource = new List<string> { ",", ";", ":", "^", "Tab" };
        // Comma is preselected, so a CSV import works without touching the picker.
        SeperatorPicker.SelectedItem = SeperatorPicker.ItemsSource[0];

        LVM = new LanguageViewModel(AIO_AppMaui.Resources.values.Languages, AIO_AppMaui.Resources.values.Paths, "other.gif", "other.gif");

        MVM = mvm;
        // The page binds to the shared MVM, while the two language pickers are rebound to LVM
        // below.
        BindingContext = MVM;

        srcLanPicker.BindingContext = LVM;
        tarLanPicker.BindingContext = LVM;

        // The background color is copied once here; it is an assignment, not a binding.
        mainStack.BackgroundColor = MVM.BackgroundColor;
    }

    #endregion

    #region METHODS

    public void OpenHelp(object sender, EventArgs e)
    {
        // The help address comes from the platform IHelpUrl service, and the launch is not
        // awaited.
        Launcher.OpenAsync(new Uri(DependencyService.Get<IHelpUrl>().Get()));
    }

    /// <summary>
    /// Runs the import for the picked file: the CSV branch builds a SQLite database and the ZIP
    /// branch extracts and registers a prepared package. Each early return swaps the activity stack
    /// back to the selection stack so the user can retry. On success, the picked files are cleared
    /// and the previous page is refreshed before this page is popped.
    /// </summary>
    private async void DBCreationBtn_Clicked(object sender, EventArgs e)
    {
        if (m_fileData == null)
        {
            return;
        }
        // Hides the inputs and shows the activity indicator while the import runs.
        selectionStack.IsVisible = false;
        activityStack.IsVisible = true;

        // Save and Replace File //
        String str_filePath;
        // When the picked path goes through the Android downloads provider, the file is addressed
        // by its name in the public Download folder instead.
        if (m_fileData.FullPath.Contains("com.android.providers.downloads"))
        {
            str_filePath = Path.Combine("/storage/emulated/0/Download/", m_fileData.FileName);
        }
        else
        {
            str_filePath = m_fileData.FullPath;
        }

        // Document-Folder: //
        string str_docFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

        // CSV branch: everything is created under Library/Databases/<name>, where the name starts
        // as the text of DBNameEntry.
        if (!mb_isZip)
        {
            // Library-Folder //            
            String str_libFolder = Path.Combine(str_docFolder, "..", "Library", "Databases", DBNameEntry.Text);
            // May get "1" suffixes below when the name is already used as a DB identifier, so
            // later file names follow this value and not the entry text.
            String str_generalName = DBNameEntry.Text;
            String str_imgFileName = String.Empty;
            bool b_hasCss = false;
            int i_error = 0;
            int i_rowOverflow = 0;
            Encoding? encoding = null;

            try
            {
                // The encoding is detected before anything is written to disk, so an unreadable
                // file aborts the import without leaving a folder behind.
                encoding = CsvFileReader.GetEncoding(str_filePath);
            }
            catch
            {
                i_error = 1;
            }
            if (i_error == 1)
            {
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.import_encoding, AIO_AppMaui.Resources.Texts.alert_ok);
                selectionStack.IsVisible = true;
                activityStack.IsVisible = false;
                return;
            }

            // Make sure that there is no DB with the current name already present // 
            if (!Directory.Exists(str_libFolder))
            {
                // If not present, then create new Folder and then go on with the regular procedure //
                Directory.CreateDirectory(str_libFolder);
            }
            else if (File.Exists(Path.Combine(str_libFolder, str_generalName + ".db")))
            {
                // If so, break.
                if (MVM.databaseModel.databases.DbList.FindAll(x => x.Name == str_generalName).Count > 0)
                {
                    await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, String.Format(AIO_AppMaui.Resources.Texts.error_duplicatedb, str_generalName), AIO_AppMaui.Resources.Texts.alert_ok);
                    selectionStack.IsVisible = true;
                    activityStack.IsVisible = false;
                    return;
                }
                // Else (if there was a previously failed DB attempt) DELETE everything in the folder to copy the files over into it:
                DirectoryInfo dir = new DirectoryInfo(str_libFolder);
                // Deletes only files; any subfolders in the leftover folder are kept.
                if (dir.GetFiles().Length > 0)
                {
                    FileInfo[] files = dir.GetFiles();
                    foreach (FileInfo file in files)
                    {
                        file.Delete();
                    }
                }
                // If the Database already exists, rename the name to be with a "1" as suffix
                if (MVM.databaseModel.databases.DbList.FindAll(x => x.DB == str_generalName).Count > 0)
                {
                    // Appends "1" until no registered DB has the identifier, e.g. "words" taken
                    // and "words1" taken gives "words11", and a fresh folder is made for the new
                    // name.
                    while (MVM.databaseModel.databases.DbList.FindAll(x => x.DB == str_generalName).Count > 0)
                    {
                        str_generalName += "1";
                    }
                    str_libFolder = Path.Combine(str_docFolder, "..", "Library", "Databases", str_generalName);

                    if (!Directory.Exists(str_libFolder))
                    {
                        Directory.CreateDirectory(str_libFolder);
                    }
                }
            }

            // Copy CSS File to Folder as [File-Name].css, if exists: //
            if (m_cssData != null)
            {
                String str_cssSourceFile;
                if (m_cssData.FullPath.Contains("com.android.providers.downloads"))
                {
                    str_cssSourceFile = Path.Combine("/storage/emulated/0/Download/", m_cssData.FileName);
                }
                else
                {
                    str_cssSourceFile = m_cssData.FullPath;
                }
                // Saved as <name>.css and overwritten if present; the block after the database is
                // registered later moves it into img/css/<name>.
                File.Copy(str_cssSourceFile, Path.Combine(str_libFolder, str_generalName + ".css"), true);
                b_hasCss = true;
            }

            // Copy HTML File to Folder as [File-Name].html, if exists: //
            if (m_htmlData != null)
            {
                String str_htmlSourceFile;
                if (m_htmlData.FullPath.Contains("com.android.providers.downloads"))
                {
                    str_htmlSourceFile = Path.Combine("/storage/emulated/0/Download/", m_htmlData.FileName);
                }
                else
                {
                    str_htmlSourceFile = m_htmlData.FullPath;
                }
                File.Copy(str_htmlSourceFile, Path.Combine(str_libFolder, str_generalName + ".html"), true);
            }
            else // Write default information-page if no HTMl-File was selected.
            {
                // The default page records when the database was generated and from which source
                // file name.
                string str_impContent = "<!DOCTYPE html><html></head><header><meta name='viewport' content='width=device-width, initial-scale=1.0, maximum-scale=1.0, minimum-scale=1.0, user-scalable=no'>" +
                                        "<style>img{max-width:100%}</style></header><body>" +
                                            "<p>Database generated on " + DateTime.Now +
                                            " from " + m_fileData.FileName +
                                        "</p>" +
                                        "</body></html>";
                File.WriteAllText(Path.Combine(str_libFolder, str_generalName + ".html"), str_impContent);
            }


            // Copy Image File to Folder as [File-Name].{input extension} //
            if (m_iconData != null)
            {
                // Takes the text from the last dot onward, so "logo.final.png" gives ".png".
                string str_extension = m_iconData.FileName.Substring(m_iconData.FileName.LastIndexOf('.')); // e.g. ".png"
                str_imgFileName = str_generalName + str_extension;  //e.g. "myDB.png"

                String str_imgSourceFile;
                if (m_iconData.FullPath.Contains("com.android.providers.downloads"))
                {
                    str_imgSourceFile = Path.Combine("/storage/emulated/0/Download/", m_iconData.FileName);
                }
                else
                {
                    str_imgSourceFile = m_iconData.FullPath;
                }
                // The icon is copied as <name><ext>; str_imgFileName stays empty when no icon was
                // picked, and newDatabase.Icon later tests that.
                File.Copy(str_imgSourceFile, Path.Combine(str_libFolder, str_imgFileName), true);
            }

            // Surround with try/catch for DB-Creation errors
            SQLite.SQLiteConnection? connection = null;
            try
            {
                // Opens or creates <name>.db and makes the three tables; any failure here is
                // reported and the import stops before any row is read.
                connection = new SQLite.SQLiteConnection(Path.Combine(str_libFolder, str_generalName + ".db"), true);
                connection.CreateTable<uKey>();
                connection.CreateTable<uEnt>();
                connection.CreateTable<uAct>();
            }
            catch (Exception dbe)
            {
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, dbe.Message, AIO_AppMaui.Resources.Texts.alert_ok);
                selectionStack.IsVisible = true;
                activityStack.IsVisible = false;
                return;
            }

            int i_rowUnderflow = 0;
            string str_key = string.Empty;
            char c_separator;
            // SelectedItem is cast to a string so that the "Tab" label can be recognized before
            // the character conversion.
            string? str_separator = SeperatorPicker.SelectedItem as string;
            if (str_separator != null && str_separator == "Tab")
            {
                c_separator = '\t';
            }
            else
            {
                c_separator = Convert.ToChar(SeperatorPicker.SelectedItem);
            }

            // Read and parse CSV file //
            try
            {
                // Reads through the picker's own stream first and falls back to opening the
                // resolved file path if that fails.
                Stream csvStream = await m_fileData.OpenReadAsync();
                m_csvReader = new CsvFileReader(csvStream, encoding);
            }
            catch
            {
                m_csvReader = new CsvFileReader(new FileStream(str_filePath, FileMode.Open, FileAccess.Read), encoding);
            }

            // The using block disposes the reader even when an insert throws inside the loop.
            using (m_csvReader)
            {
                // One CsvRow instance is reused, and ReadRow fills it on each pass until it
                // returns false at end of input.
                CsvRow row = new CsvRow();
                while (m_csvReader.ReadRow(row, c_separator))
                {
                    // Rows with less than two entries are counted and skipped
                    if (row.Count < 2)
                    {
                        i_rowUnderflow++;
                    }
                    else
                    {
                        // The search key is the first field with accents removed by
                        // databaseModel.RemoveAccents and all whitespace stripped, e.g. " big
                        // dog" becomes "bigdog"; the original text is kept in k.
                        str_key = Regex.Replace(MVM.databaseModel.RemoveAccents(row[0]), str_RegExWhitespace, "");

                        // With more than two fields, only the first two are stored and the row is
                        // counted for the overflow note in the success message.
                        if (row.Count > 2)
                        {
                            connection.Insert(new uKey() { k = row[0], n = str_key });
                            connection.Insert(new uEnt() { k = row[0], t = row[1] });
                            i_rowOverflow++;
                        }
                        else
                        {
                            // Create single Entry //
                            connection.Insert(new uKey() { k = row[0], n = str_key });
                            connection.Insert(new uEnt() { k = row[0], t = row[1] });
                            Console.WriteLine();
                        }
                    }
                }
            }

            // Done! Write to Database! //                    
            connection.Insert(new uAct() { k = Crypto.Encrypt("OWN∑Active", "CRYPTO_KEY_PLACEHOLDER") });

            String str_message = AIO_AppMaui.Resources.Texts.creation_success;
            try
            {
                // for the return message
                var entries = connection.Query<uEnt>("select * from uEnt");
                // No entries usually means the separator did not split the rows, so the alert
                // names the chosen separator and the .db file is deleted; the other copied files
                // stay in the folder.
                if (entries.Count == 0)
                {
                    await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_noCsvEntries + "'" + SeperatorPicker.SelectedItem.ToString() + "'", AIO_AppMaui.Resources.Texts.alert_ok);
                    connection.Close();
                    connection.Dispose();
                    File.Delete(Path.Combine(str_libFolder, str_generalName + ".db"));

                    selectionStack.IsVisible = true;
                    activityStack.IsVisible = false;
                    return;
                }
                // Rejects the import when the short rows outnumber the stored entries, e.g. 3
                // entries and 5 skipped rows gives 3 < 5, and the database is deleted.
                if (entries.Count < i_rowUnderflow)
                {
                    await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_underflow, AIO_AppMaui.Resources.Texts.alert_ok);
                    connection.Close();
                    connection.Dispose();
                    File.Delete(Path.Combine(str_libFolder, str_generalName + ".db"));

                    selectionStack.IsVisible = true;
                    activityStack.IsVisible = false;
                    return;
                }

                if (i_rowUnderflow > 0)
                {
                    // The counts are appended to the success text, e.g. 2 skipped rows adds a line
                    // starting with "2" followed by the localized underflow note.
                    str_message += Environment.NewLine + i_rowUnderflow.ToString() + AIO_AppMaui.Resources.Texts.creation_underflow;
                }
                if (i_rowOverflow > 0)
                {
                    str_message += Environment.NewLine + i_rowOverflow.ToString() + AIO_AppMaui.Resources.Texts.creation_overflow;
                }

                // Register the new database with the selected languages and files
                string str_cssName = string.Empty;
                // The CSS name stays empty unless a CSS file was copied, and that empty value
                // stops the move step below.
                if (b_hasCss)
                {
                    str_cssName = str_generalName;
                }
                // Builds the record with the languages chosen in LVM, the possibly suffixed name
                // as identifier and folder, the entry text as display name, and the icon and CSS
                // names; the activation fields are encrypted strings built from the name.
                AIO_App.Helpers.Database newDatabase = new AIO_App.Helpers.Database(LVM.s_selectedSrcLang, LVM.s_selectedTarLang, str_generalName, DBNameEntry.Text, str_imgFileName, str_cssName, str_generalName, true, false, true, Crypto.Encrypt(str_generalName + "∑Active", "CRYPTO_KEY_PLACEHOLDER"), "", false);
                newDatabase.ActivationReq = Crypto.Encrypt(str_generalName + "∑false", "CRYPTO_KEY_PLACEHOLDER");
                MVM.databaseModel.AddNewDatabase(newDatabase);

                // MOVE CSS-FILE //
                string str_ImgFolder = Path.Combine(str_docFolder, "..", "Library", "img");
                if (!Directory.Exists(str_ImgFolder)) { Directory.CreateDirectory(str_ImgFolder); }
                string str_CssFolder = Path.Combine(str_ImgFolder, "css");
                if (!Directory.Exists(str_CssFolder)) { Directory.CreateDirectory(str_CssFolder); }
                str_CssFolder = Path.Combine(str_CssFolder, str_generalName);
                if (!Directory.Exists(str_CssFolder)) { Directory.CreateDirectory(str_CssFolder); }
                // Every .css file in the database folder is moved into img/css/<name>, replacing
                // any file with the same name there.
                if (!string.IsNullOrEmpty(newDatabase.CSS))
                {
                    foreach (string file in Directory.GetFiles(str_libFolder))
                    {
                        if (file.EndsWith(".css"))
                        {
                            FileInfo cssFile = new FileInfo(file);
                            cssFile.MoveTo(Path.Combine(str_CssFolder, cssFile.Name), true);
                        }
                    }
                }

                // COPY ICON //
                string str_IconFolder = Path.Combine(str_ImgFolder, "icon");
                if (!Directory.Exists(str_IconFolder)) { Directory.CreateDirectory(str_IconFolder); }
                str_IconFolder = Path.Combine(str_IconFolder, str_generalName);
                if (!Directory.Exists(str_IconFolder)) { Directory.CreateDirectory(str_IconFolder); }
                // Copies the icon into img/icon/<name> and also keeps the copy in the database
                // folder.
                if (!string.IsNullOrEmpty(newDatabase.Icon))
                {
                    File.Copy(Path.Combine(str_libFolder, str_imgFileName), Path.Combine(str_IconFolder, str_imgFileName), true);
                }
                else // Write default image to the icon-folder if no icon was selected.
                {
                    DependencyService.Get<ICopyDefaultIcon>().CopyDefaultIcon(str_IconFolder);
                }

                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_success, str_message, AIO_AppMaui.Resources.Texts.alert_ok);
                connection.Close();
                connection.Dispose();
                m_csvReader = null;
            }
            catch (Exception ex)
            {
                connection.Close();
                connection.Dispose();
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, ex.Message, AIO_AppMaui.Resources.Texts.alert_ok);
                selectionStack.IsVisible = true;
                activityStack.IsVisible = false;
                return;
            }
        }
        else // IS A ZIP-File
        {
            // ZIP branch: the target folder is the archive name without its extension, e.g.
            // "pack.zip" gives Library/Databases/pack.
            if (!Directory.Exists(Path.Combine(str_docFolder, "..", "Library", "Databases", m_fileData.FileName.Substring(0, m_fileData.FileName.LastIndexOf('.')))))
            {
                // If not present, then create new Folder and then go on with the regular procedure //
                Directory.CreateDirectory(Path.Combine(str_docFolder, "..", "Library", "Databases", m_fileData.FileName.Substring(0, m_fileData.FileName.LastIndexOf('.'))));
            }

            var str_thisFolder = Path.Combine(str_docFolder, "..", "Library", "Databases", m_fileData.FileName.Substring(0, m_fileData.FileName.LastIndexOf('.')));

            // Check for duplciates in databases already before import
            if (Directory.GetFiles(str_thisFolder).Length > 0)
            {
                List<AIO_App.Helpers.Database> oldDatabases = MVM.databaseModel.databases.DbList.Where(x => x.Folder == Path.GetFileName(str_thisFolder)).ToList();
                string str_oldDbs = string.Empty;
                foreach(AIO_App.Helpers.Database oldDb in oldDatabases)
                {
                    str_oldDbs += oldDb.Name + Environment.NewLine;
                }
                // The default is true, so when no registered database uses the folder its leftover
                // files are removed without asking.
                bool b_deleteOldDbs = true;
                if (!String.IsNullOrEmpty(str_oldDbs))
                {
                    b_deleteOldDbs = await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_message, string.Format(AIO_AppMaui.Resources.Texts.creation_existingDB, str_oldDbs), AIO_AppMaui.Resources.Texts.alert_ok, AIO_AppMaui.Resources.Texts.alert_cancel);
                }
                if (b_deleteOldDbs)
                {
                    foreach (var file in Directory.GetFiles(str_thisFolder))
                    {
                        // Directory.GetFiles returns full paths, and Path.Combine returns the
                        // second argument when it is absolute, so the file itself is deleted.
                        File.Delete(Path.Combine(str_thisFolder, file));
                    }

                    foreach (var dir in Directory.GetDirectories(str_thisFolder))
                    {
                        Directory.Delete(Path.Combine(str_thisFolder, dir), true);
                    }

                    // Also delete them from the database files
                    foreach (var db in oldDatabases)
                    {
                        // Removes the old entries from the model so that the entries registered
                        // later from settings.xml do not stand beside them.
                        MVM.databaseModel.RemoveDatabase(db);
                    }
                }
                else
                {                    
                    // Cancelling restores the CSV controls, clears every picked file and leaves
                    // the existing databases untouched.
                    csvFullStack.IsVisible = true;
                    // Reset anything regarding the import.
                    DBNameEntry.Text = "";
                    SelectedDBFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
                    SelectedCssFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
                    SelectedHTMLFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
                    SelectedIconFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
                    m_fileData = null;
                    m_cssData = null;
                    m_htmlData = null;
                    m_iconData = null;
                    selectionStack.IsVisible = true;
                    activityStack.IsVisible = false;
                    return;
                }
            }

            int i_error = 0;
            try
            {
                ZipFile pzFile;
                try
                {
                    // The archive is opened from the picker stream, with a fallback to the
                    // resolved file path, just as in the CSV branch.
                    pzFile = new ZipFile(await m_fileData.OpenReadAsync());
                }
                catch
                {
                    pzFile = new ZipFile(new FileStream(str_filePath, FileMode.Open, FileAccess.Read));
                }
                using (pzFile)
                {
                    foreach (ZipEntry pzEntry in pzFile)
                    {
                        // Opens an input stream for each entry, and the using declaration disposes
                        // it at the end of the iteration.
                        using var stream = pzFile.GetInputStream(pzEntry);
                        if (pzEntry.IsFile)
                        {
                            // Each file entry is written to the path GetEntryPath resolves, copied
                            // in 4096-byte chunks; directory entries only create their folder.
                            byte[] buffer = new byte[4096];
                            var path = GetEntryPath(str_thisFolder, pzEntry.Name);
                            using (Stream sourceStream = pzFile.GetInputStream(pzEntry))
                            {
                                using (Stream targetStream = File.Create(path))
                                {
                                    StreamUtils.Copy(sourceStream, targetStream, buffer);
                                }
                            }
                        }
                        else
                        {
                            Directory.CreateDirectory(GetEntryPath(str_thisFolder, pzEntry.Name));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any extraction error, including an entry that resolves outside the folder, leads
                // to a generic alert with an empty message; the files extracted so far are kept.
                i_error = 1;
            }
            if (i_error == 1)
            {
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, "", AIO_AppMaui.Resources.Texts.alert_ok);
                csvFullStack.IsVisible = true;
                selectionStack.IsVisible = true;
                activityStack.IsVisible = false;
                return;
            }

            // Deserialize XML //
            var serializer = new XmlSerializer(typeof(Databases));
            Databases databases = null;
            try
            {
                using (var fileStream = new FileStream(Path.Combine(str_thisFolder, "settings.xml"
                    ), FileMode.Open))
                {
                    databases = (Databases)serializer.Deserialize(fileStream);
                }
            }
            catch
            {
                i_error = 1;
            }
            if (i_error == 1)
            {
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_import, AIO_AppMaui.Resources.Texts.alert_ok);
                csvFullStack.IsVisible = true;
                selectionStack.IsVisible = true;
                activityStack.IsVisible = false;
                return;
            }

            i_error = 0;
            try
            {
                for (int i = 0; i < databases.DbList.Count; i++)
                {
                    AIO_App.Helpers.Database item = databases.DbList[i];
                    // Every package database is tied to the folder named after the archive,
                    // whatever Folder value settings.xml held.
                    item.Folder = m_fileData.FileName.Substring(0, m_fileData.FileName.LastIndexOf('.'));

                    // The checked record from CheckInitialActivation replaces the list entry; an
                    // exception here aborts the import with error_import_lic.
                    item = MVM.databaseModel.CheckInitialActivation(item);

                    databases.DbList[i] = item;
                }
            }
            catch
            {
                i_error = 1;
            }

            // If an exception occured, reset the user to the original db //
            if (i_error == 1)
            {
                // Clears only the top-level files of the folder; extracted subfolders remain.
                foreach (var file in Directory.GetFiles(str_thisFolder))
                {
                    File.Delete(Path.Combine(str_thisFolder, file));
                }
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_import_lic, AIO_AppMaui.Resources.Texts.alert_ok);
                csvFullStack.IsVisible = true;
                selectionStack.IsVisible = true;
                activityStack.IsVisible = false;
                return;
            }

            // Move Everything Relevant to the Databases-Folder //           
            // MOVE CSS-FILE //
            string str_ImgFolder = Path.Combine(str_docFolder, "..", "Library", "img");
            if (!Directory.Exists(str_ImgFolder)) { Directory.CreateDirectory(str_ImgFolder); }
            string str_CssFolder = Path.Combine(str_ImgFolder, "css");
            if (!Directory.Exists(str_CssFolder)) { Directory.CreateDirectory(str_CssFolder); }
            str_CssFolder = Path.Combine(str_CssFolder, m_fileData.FileName.Substring(0, m_fileData.FileName.LastIndexOf('.')));
            if (!Directory.Exists(str_CssFolder)) { Directory.CreateDirectory(str_CssFolder); }

            // Package .css files go to img/css/<folder>, and an existing file of the same name is
            // deleted first because File.Move is called without overwrite.
            foreach (var file in Directory.GetFiles(str_thisFolder).ToList())
            {
                if (file.EndsWith(".css"))
                {
                    if (File.Exists(Path.Combine(str_CssFolder, Path.GetFileName(file))))
                    {
                        File.Delete(Path.Combine(str_CssFolder, Path.GetFileName(file)));
                    }
                    File.Move(file, Path.Combine(str_CssFolder, Path.GetFileName(file)));
                }
            }

            // MOVE ICON //
            string str_IconFolder = Path.Combine(str_ImgFolder, "icon");
            if (!Directory.Exists(str_IconFolder)) { Directory.CreateDirectory(str_IconFolder); }
            str_IconFolder = Path.Combine(str_IconFolder, m_fileData.FileName.Substring(0, m_fileData.FileName.LastIndexOf('.')));
            if (!Directory.Exists(str_IconFolder)) { Directory.CreateDirectory(str_IconFolder); }
            // Check if folder exists //
            bool b_hasImg = false;
            var directories = Directory.GetDirectories(str_thisFolder);
            for (int i = 0; i < directories.Length; i++)
            {
                // A subdirectory whose path ends in "img" marks the package as carrying shared
                // images.
                if (directories[i].EndsWith("img")) { b_hasImg = true; break; }
            }

            if (b_hasImg)
            {
                // Loose images move to the Library/img root and subfolders are moved with
                // MoveDirectory.MoveDir; the emptied img folder is then removed with a
                // non-recursive delete.
                var imgFiles = Directory.GetFiles(Path.Combine(str_thisFolder, "img")).ToList();
                foreach (var item in imgFiles)
                {
                    if (File.Exists(Path.Combine(str_ImgFolder, Path.GetFileName(item))))
                    {
                        File.Delete(Path.Combine(str_ImgFolder, Path.GetFileName(item)));
                    }
                    File.Move(item, Path.Combine(str_ImgFolder, Path.GetFileName(item)));
                }
                var imgFolders = Directory.GetDirectories(Path.Combine(str_thisFolder, "img")).ToList();
                foreach (var item in imgFolders)
                {
                    MoveDirectory.MoveDir(item, Path.Combine(str_ImgFolder, Path.GetFileName(item)));
                }
                Directory.Delete(Path.Combine(str_thisFolder, "img"));
            }
            i_error = 0;
            // Check that all icons are in-place //
            try
            {
                // Only databases whose icon file exists at the folder root are moved to
                // img/icon/<folder> and registered; entries without it are not added.
                foreach (AIO_App.Helpers.Database item in databases.DbList)
                {
                    if (File.Exists(Path.Combine(str_thisFolder, item.Icon)))
                    {
                        if (File.Exists(Path.Combine(str_IconFolder, item.Icon)))
                        {
                            File.Delete(Path.Combine(str_IconFolder, item.Icon));
                        }
                        File.Move(Path.Combine(str_thisFolder, item.Icon), Path.Combine(str_IconFolder, item.Icon));
                        AIO_App.Helpers.Database activatedItem = MVM.databaseModel.CheckInitialActivation(item);
                        MVM.databaseModel.AddNewDatabase(activatedItem);
                    }
                }                
                // settings.xml is deleted only after every listed database has been handled, so a
                // failure in the loop leaves it for the cleanup below.
                File.Delete(Path.Combine(str_thisFolder, "settings.xml"
                ));
            }
            catch
            {
                i_error = 1;
            }
            if (i_error == 1)
            {
                foreach (var file in Directory.GetFiles(str_thisFolder))
                {
                    File.Delete(Path.Combine(str_thisFolder, file));
                }
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_import, AIO_AppMaui.Resources.Texts.alert_ok);
                csvFullStack.IsVisible = true;
                selectionStack.IsVisible = true;
                activityStack.IsVisible = false;
                return;
            }
            await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_success, AIO_AppMaui.Resources.Texts.creation_success, AIO_AppMaui.Resources.Texts.alert_ok);
        }

        // Shared success path for both branches: it resets the picked files and labels so that a
        // later import starts fresh.
        csvFullStack.IsVisible = true;
        // Reset anything regarding the import.
        DBNameEntry.Text = "";
        SelectedDBFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
        SelectedCssFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
        SelectedHTMLFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
        SelectedIconFileLbl.Text = AIO_AppMaui.Resources.Texts.import_noFile;
        m_fileData = null;
        m_cssData = null;
        m_htmlData = null;
        m_iconData = null;
        selectionStack.IsVisible = true;
        activityStack.IsVisible = false;

        // Refresh the previous Database Selection-Page with the Database List //              
       try {        
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet) { 
                // The page below this one in the navigation stack is refreshed with the tablet or
                // phone selection page type, depending on the device idiom; any failure, such as a
                // shallow stack or a different page type, is ignored.
                var selectionPage = Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 2] as TabletDatabaseSelectionPage;
                selectionPage?.RefreshItemsSource(false, true, false); 
            } 
            else { 
                var selectionPage = Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 2] as DatabaseSelectionPage;
                selectionPage?.RefreshItemsSource(false); 
            }        
        } catch { }
        // Marks that databases now exist and reopens the model's connections so the new databases
        // can be used, then returns to the previous page.
        Settings.Current.b_DatabasesActiveOrExisting = true;
        MVM.databaseModel.OpenConnections();
        await Application.Current.MainPage.Navigation.PopAsync();
    }

    /// <summary>
    /// Resolves an archive entry name against the extraction folder and throws IOException when the
    /// result is not the folder or under it. For example, base "/d/pack" with "a/b.txt" gives
    /// "/d/pack/a/b.txt", while "../x/f" gives "/d/x/f", which is rejected. A separator is added to
    /// the prefix so that "/d/pack2/f" does not pass as under "/d/pack".
    /// </summary>
    private static string GetEntryPath(string str_baseFolder, string str_entryName)
    {
        string str_base = Path.GetFullPath(str_baseFolder);
        string str_full = Path.GetFullPath(Path.Combine(str_base, str_entryName));
        string str_prefix = Path.EndsInDirectorySeparator(str_base) ? str_base : str_base + Path.DirectorySeparatorChar;
        if (!str_full.StartsWith(str_prefix, StringComparison.Ordinal) && str_full != str_base)
        {
            throw new IOException("Archive entry lies outside the target folder: " + str_entryName);
        }
        return str_full;
    }

    private async void FileSelectBtn_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Picks a file of any type; the extension check below is case-sensitive, so "DATA.CSV"
            // is rejected.
            m_fileData = await FilePicker.PickAsync(null);
            if (m_fileData == null) { return; }

            if (!m_fileData.FileName.EndsWith(".csv"))
            {
                if (m_fileData.FileName.EndsWith(".zip"))
                {
                    // A ZIP carries its own name and extras, so the CSV options are hidden and
                    // only the file label is set.
                    csvFullStack.IsVisible = false;
                    mb_isZip = true;
                    SelectedDBFileLbl.Text = m_fileData.FileName;
                }
                else
                {
                    csvFullStack.IsVisible = true;
                    mb_isZip = false;
                    // Clears the pick so the creation button stays inert until a valid file is
                    // chosen.
                    m_fileData = null;

                    await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_format, AIO_AppMaui.Resources.Texts.alert_ok);
                }
                return;
            }

            csvFullStack.IsVisible = true;
            mb_isZip = false;

            SelectedDBFileLbl.Text = m_fileData.FileName;
            // Suggests the file name without its extension as the database name, e.g. "words.csv"
            // gives "words".
            DBNameEntry.Text = m_fileData.FileName.Substring(0, m_fileData.FileName.LastIndexOf('.'));
        }
        catch
        {

        }
    }

    private async void CssSelectBtn_Clicked(object sender, EventArgs e)
    {
        try
        {
            m_cssData = await FilePicker.PickAsync(null);
            if (m_cssData == null) { return; }

            if (!m_cssData.FileName.EndsWith(".css"))
            {
                // A non-.css pick is reported and cleared, so the CSV import does not copy it.
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_format + Environment.NewLine + AIO_AppMaui.Resources.Texts.format_css, AIO_AppMaui.Resources.Texts.alert_ok);
                m_cssData = null;
                return;
            }

            SelectedCssFileLbl.Text = m_cssData.FileName;
        }
        catch
        {

        }
    }

    private async void HtmlSelectBtn_Clicked(object sender, EventArgs e)
    {
        try
        {
            m_htmlData = await FilePicker.PickAsync(null);
            if (m_htmlData == null) { return; }

            if (!m_htmlData.FileName.EndsWith(".html"))
            {
                // A non-.html pick is reported and cleared, so the default information page is
                // written instead.
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_format + Environment.NewLine + AIO_AppMaui.Resources.Texts.format_html, AIO_AppMaui.Resources.Texts.alert_ok);
                m_htmlData = null;
                return;
            }

            SelectedHTMLFileLbl.Text = m_htmlData.FileName;
        }
        catch
        {

        }
    }

    private async void IconSelectBtn_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Restricts the picker to the image type string returned by the platform IImageType
            // service for the current platform.
            m_iconData = await FilePicker.PickAsync(new PickOptions { FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> { [DeviceInfo.Platform] = [DependencyService.Get<IImageType>().Get()] }) });
            if (m_iconData == null) { return; }

            SelectedIconFileLbl.Text = m_iconData.FileName;
        }
        catch
        {

        }
    }

    private void srcLanPicker_Clicked(object sender, EventArgs e)
    {
        // Opens the language popup on the shared LVM; true marks the source-language picker, and
        // the target handler passes false.
        Mopups.Services.MopupService.Instance.PushAsync(new LanguageSelectionPopupPage(LVM, true), true);
    }

    private void tarLanPicker_Clicked(object sender, EventArgs e)
    {
        Mopups.Services.MopupService.Instance.PushAsync(new LanguageSelectionPopupPage(LVM, false), true);
    }

    #endregion
}
