using System.Text.RegularExpressions;
using System.Xml.Serialization;
using AIO_App.Helpers;
using AIO_App.Models;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace AIO_App.Tests;

// Dictionaries for the tests: CSV files imported through the app's ImportPage, and dictionary ZIP
// packages as the shop ships them (settings.xml, <DB>.db, <DB>.html, a css and an icon).
public static class TestData
{
    public const string Key = "CRYPTO_KEY_PLACEHOLDER";

    public static string WriteFile(string name, string text)
    {
        string folder = Directory.CreateTempSubdirectory("aio-data-").FullName;
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>The import tabs' ImportPage: pushed as DatabaseSelectionPage's "add" does when not on screen.</summary>
    public static ImportPage ImportPage(MainViewModel mvm)
    {
        if (TestApp.Pages[^1] is not ImportTabbedPage)
        {
            TestApp.Nav.PushAsync(new ImportTabbedPage(mvm));
            TestApp.Settle();
        }
        return ((ImportTabbedPage)TestApp.Pages[^1]).Children.OfType<ImportPage>().Single();
    }

    /// <summary>Taps the row of a popup's list (the language popup) whose item satisfies the condition.</summary>
    public static void TapRow<T>(Element page, Func<T, bool> which)
    {
        var list = page.GetVisualTreeDescendants().OfType<ListView>().First();
        var items = list.ItemsSource.Cast<object>().ToList();
        list.NotifyRowTapped(items.FindIndex(x => x is T t && which(t)));
        TestApp.Settle();
    }

    /// <summary>
    /// Fills ImportPage as the user does: picks the files (the CSV, then those of the optional
    /// buttons, in order), names the dictionary, takes ';' and the languages, taps create, and waits
    /// for the import's alert.
    /// </summary>
    public static void FillImport(MainViewModel mvm, string name, string[] picks, string src = "de.gif", string tar = "en.gif", params string[] optionalButtons)
    {
        var page = ImportPage(mvm);
        Environment.SetEnvironmentVariable("ANDROID_PICK", string.Join(":", picks));
        TestApp.Tap(page, "FileSelectBtn");
        foreach (var button in optionalButtons)
            TestApp.Tap(page, button);
        page.FindByName<Entry>("DBNameEntry").Text = name;
        page.FindByName<Picker>("SeperatorPicker").SelectedItem = ";";
        TestApp.Tap(page, "srcLanPicker");
        TapRow<Language>(TestApp.Popups[^1], l => l.s_path == src);
        TestApp.Tap(page, "tarLanPicker");
        TapRow<Language>(TestApp.Popups[^1], l => l.s_path == tar);
        int printed = TestApp.Printed.Length;
        TestApp.Tap(page, "DBCreationBtn");
        TestApp.WaitFor(() => TestApp.Printed.IndexOf("ALERT ", printed) >= 0, "the import's alert");
    }

    /// <summary>Imports a CSV through ImportPage and waits for the page to close.</summary>
    public static void ImportCsv(MainViewModel mvm, string name, string csv, string src = "de.gif", string tar = "en.gif")
    {
        FillImport(mvm, name, new[] { WriteFile(name + ".csv", csv) }, src, tar);
        TestApp.WaitFor(() => TestApp.Pages[^1] is not ImportTabbedPage, "the import page to close");
    }

    /// <summary>The two checksum characters that LicenseCryptOperations.CheckSerialNumber expects after a serial's body.</summary>
    public static string Checksum(string body)
    {
        int sum = 0;
        foreach (char c in body.Replace("-", "").ToUpper()) sum += c;
        return (sum & 0xFF).ToString("X2").Replace("0", "1").Replace("O", "A");
    }

    public record Dict(string DB, string Name, string Src, string Tar, string Licence, params (string Key, string Html)[] Entries);

    /// <summary>
    /// Writes <folder>.zip as a shop package. Licence is what uAct holds after "DB∑": "Active" for a
    /// usable dictionary, a serial's code prefix for one that needs registration.
    /// </summary>
    public static string MakeZip(string outFolder, string folder, params Dict[] dicts)
    {
        string work = Directory.CreateTempSubdirectory("aio-zip-").FullName;
        var settings = new Databases { DbList = new List<Database>() };
        foreach (var d in dicts)
        {
            settings.DbList.Add(new Database(d.Src, d.Tar, d.DB, d.Name, "icon.png", "style", folder, true, false, false, "", "", false));
            using (var db = new SQLite.SQLiteConnection(Path.Combine(work, d.DB + ".db"), true))
            {
                db.CreateTable<uKey>();
                db.CreateTable<uEnt>();
                db.CreateTable<uAct>();
                foreach (var (key, html) in d.Entries)
                {
                    db.Insert(new uKey { k = key, n = Normalize(key) });
                    db.Insert(new uEnt { k = key, t = html });
                }
                db.Insert(new uAct { k = Crypto.Encrypt(d.DB + "∑" + d.Licence, Key) });
            }
            File.WriteAllText(Path.Combine(work, d.DB + ".html"), "<html><body>" + d.Name + "</body></html>");
        }
        using (var writer = new StreamWriter(Path.Combine(work, "settings.xml")))
            new XmlSerializer(typeof(Databases)).Serialize(writer, settings);
        File.WriteAllText(Path.Combine(work, "style.css"), "body{color:black}");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Assets", "data.png"), Path.Combine(work, "icon.png"));

        Directory.CreateDirectory(outFolder);
        string zip = Path.Combine(outFolder, folder + ".zip");
        new FastZip().CreateZip(zip, work, false, null);
        return zip;
    }

    // The key's normalized form, as the app's CSV import computes it.
    static string Normalize(string key)
    {
        var model = ((MainViewModel)Application.Current.BindingContext).databaseModel;
        return Regex.Replace(model.RemoveAccents(key), @"\s+", "");
    }
}
