/*
 * Drives the import pages of the app that TestApp.Start gives, as a user would, and checks what
 * lands in the library. Files are chosen through the ANDROID_PICK setting and buttons are pressed
 * by name with TestApp.Tap. Results are read from the alert lines in TestApp.Printed, the files
 * under Library/Databases and Library/img, and the dictionary list in settings.xml. Packages are
 * zips made by TestData.MakeZip and then changed with SharpZipLib.
 */
using System.Xml.Serialization;
using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Xunit;

namespace AIO_App.Tests;

// Own dictionaries from a CSV (ImportPage) and dictionary packages (ImportPage's ZIP branch,
// OfflineImportPage through Importer).
public class ImportTests
{
    const string Csv = "Haus;house\nBaum;tree\nKatze;cat\n";

    static string Databases => Path.Combine(TestApp.Library, "Databases");

    static List<Database> SettingsXml()
    {
        using var stream = File.OpenRead(Path.Combine(Databases, "settings.xml"));
        // The file must already exist: the refusal tests read it when no dictionary was imported
        // and expect an empty list.
        return ((Databases)new XmlSerializer(typeof(Databases)).Deserialize(stream)).DbList;
    }

    [Fact]
    public void ACsvNamedOtherThanItsFileBecomesASearchableDictionaryWithIconAndCss()
    {
        var mvm = TestApp.Start();
        string icon = Path.Combine(AppContext.BaseDirectory, "Assets", "data.png");
        // The typed name Animals differs from the file name words.csv; the CSS and icon files are
        // picked through the two optional buttons named here.
        TestData.FillImport(mvm, "Animals", new[] { TestData.WriteFile("words.csv", Csv), TestData.WriteFile("look.css", "b{color:red}"), icon }, optionalButtons: new[] { "CssSelectBtn", "IconSelectBtn" });
        // The import goes on after the tap, so the test waits until the import page has closed and
        // MainPage is on top again.
        TestApp.WaitFor(() => TestApp.Pages[^1] is MainPage, "the import page to close");

        Assert.Contains("ALERT " + Texts.alert_success + ": " + Texts.creation_success, TestApp.Printed);
        Assert.True(File.Exists(Path.Combine(Databases, "Animals", "Animals.db")));
        var db = Assert.Single(SettingsXml());
        Assert.Equal(("Animals", "Animals", "de.gif", "en.gif", true), (db.Name, db.Folder, db.SourceLan, db.TargetLan, db.Active));
        Assert.True(File.Exists(db.FullIconPath), db.FullIconPath);
        // The CSS is stored as Animals.css, whatever the picked file was called, and is listed by
        // its path below Library/img.
        Assert.Contains("css/Animals/Animals.css", mvm.databaseModel.GetStyleSheets());
        Assert.True(File.Exists(Path.Combine(TestApp.Library, "img", "css", "Animals", "Animals.css")));

        // A search result names its dictionary after the @, so Baum@Animals shows the new
        // dictionary is searched.
        Assert.Contains("Baum@Animals", TestApp.Type(mvm, "Baum"));
    }

    [Fact]
    public void ATextFileIsRefused()
    {
        var mvm = TestApp.Start();
        var page = TestData.ImportPage(mvm);
        // The same CSV text, only saved as .txt.
        Environment.SetEnvironmentVariable("ANDROID_PICK", TestData.WriteFile("words.txt", Csv));
        TestApp.Tap(page, "FileSelectBtn");
        TestApp.Tap(page, "DBCreationBtn");

        Assert.Contains("ALERT " + Texts.alert_error + ": " + Texts.error_format, TestApp.Printed);
        Assert.Empty(SettingsXml());
        // Nothing is left behind, not even an empty folder for the dictionary.
        Assert.Empty(Directory.GetDirectories(Databases));
    }

    [Fact]
    public void ACsvWithOneColumnGivesNoEntries()
    {
        var mvm = TestApp.Start();
        // The lines use commas where ';' is expected, so each line is one column and no word pair
        // is found; the alert ends with the separator in quotes.
        TestData.FillImport(mvm, "Flat", new[] { TestData.WriteFile("Flat.csv", "Haus,house\nBaum,tree\nKatze,cat\n") });

        Assert.Contains("ALERT " + Texts.alert_error + ": " + Texts.error_noCsvEntries + "';'", TestApp.Printed);
        Assert.False(File.Exists(Path.Combine(Databases, "Flat", "Flat.db")));
        Assert.Empty(SettingsXml());
        Assert.IsType<ImportTabbedPage>(TestApp.Pages[^1]);
    }

    [Fact]
    public void ASecondCsvUnderAnExistingNameIsRefused()
    {
        var mvm = TestApp.Start();
        TestData.ImportCsv(mvm, "Animals", Csv);
        // ImportCsv completes a first Animals dictionary; the second import under that name is
        // refused.
        TestData.FillImport(mvm, "Animals", new[] { TestData.WriteFile("more.csv", Csv) });

        Assert.Contains("ALERT " + Texts.alert_error + ": " + string.Format(Texts.error_duplicatedb, "Animals"), TestApp.Printed);
        Assert.Single(SettingsXml());
        Assert.IsType<ImportTabbedPage>(TestApp.Pages[^1]);
    }

    [Fact]
    public void ADatabaseFileThatCannotBeCreatedAlertsAndGivesTheFormBack()
    {
        var mvm = TestApp.Start();
        // A folder where Animals.db should be written makes creating the database file fail; only
        // the start of the alert is checked.
        Directory.CreateDirectory(Path.Combine(Databases, "Animals", "Animals.db"));
        TestData.FillImport(mvm, "Animals", new[] { TestData.WriteFile("words.csv", Csv) });

        Assert.Contains("ALERT " + Texts.alert_error + ": ", TestApp.Printed);
        Assert.DoesNotContain(Texts.creation_success, TestApp.Printed);
        var page = TestData.ImportPage(mvm);
        // The form is back: selectionStack shown, activityStack hidden.
        Assert.True(page.FindByName<View>("selectionStack").IsVisible);
        Assert.False(page.FindByName<View>("activityStack").IsVisible);
        Assert.Empty(SettingsXml());
    }

    // What the code moves: .db and .html stay in Library/Databases/<zip name>/, the css goes to
    // Library/img/css/<zip name>/, the icon to Library/img/icon/<zip name>/; the package's
    // settings.xml is gone.
    static void AssertPackageMoved(string folder, string db)
    {
        Assert.True(File.Exists(Path.Combine(Databases, folder, db + ".db")));
        Assert.True(File.Exists(Path.Combine(Databases, folder, db + ".html")));
        Assert.False(File.Exists(Path.Combine(Databases, folder, "settings.xml")));
        Assert.True(File.Exists(Path.Combine(TestApp.Library, "img", "css", folder, "style.css")));
        Assert.True(File.Exists(Path.Combine(TestApp.Library, "img", "icon", folder, "icon.png")));
    }

    [Fact]
    public void AnActivePackageImportedOnImportPageIsSearchable()
    {
        var mvm = TestApp.Start();
        // The zip is named pets and its dictionary Pets; the folder takes the zip's name and the
        // list takes the package's name. The fifth value, Active, leaves the dictionary active,
        // unlike AIOBIR in the offline test.
        string zip = TestData.MakeZip(Directory.CreateTempSubdirectory("aio-zips-").FullName, "pets", new TestData.Dict("Pets", "Pets", "de.gif", "en.gif", "Active", ("Hund", "<b>dog</b>")));
        // A picture under img/pics in the zip must come out in Library/img/pics.
        using (var package = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip))
        {
            package.BeginUpdate();
            package.AddDirectory("img/");
            package.AddDirectory("img/pics/");
            package.Add(Path.Combine(AppContext.BaseDirectory, "Assets", "data.png"), "img/pics/dog.png");
            package.CommitUpdate();
        }
        // Imported twice: the second import replaces the first after the user confirms.
        Environment.SetEnvironmentVariable("ANDROID_PICK", zip + ":" + zip);
        for (int i = 0; i < 2; i++)
        {
            var page = TestData.ImportPage(mvm);
            TestApp.Tap(page, "FileSelectBtn");
            TestApp.Tap(page, "DBCreationBtn");
            TestApp.WaitFor(() => TestApp.Pages[^1] is MainPage, "the import page to close");
        }

        Assert.Contains("ALERT " + Texts.alert_success + ": " + Texts.creation_success, TestApp.Printed);
        // The question lists the existing dictionaries, each followed by a line break: here Pets
        // plus Environment.NewLine.
        Assert.Contains("ALERT " + Texts.alert_message + ": " + string.Format(Texts.creation_existingDB, "Pets" + Environment.NewLine), TestApp.Printed);
        AssertPackageMoved("pets", "Pets");
        Assert.True(File.Exists(Path.Combine(TestApp.Library, "img", "pics", "dog.png")));
        var db = Assert.Single(SettingsXml());
        Assert.Equal(("Pets", "pets", true), (db.Name, db.Folder, db.Active));
        Assert.Contains("Hund@Pets", TestApp.Type(mvm, "Hund"));
    }

    // A package without settings.xml, one whose dictionary lacks its database (the licence check
    // fails) and one whose dictionary names no icon: each alerts, keeps the picked zip and gives
    // the form back.
    [Fact]
    public void APackageThatCannotBeImportedAlertsKeepsTheZipAndGivesTheFormBack()
    {
        var mvm = TestApp.Start();
        string folder = Directory.CreateTempSubdirectory("aio-zips-").FullName;
        var pets = new TestData.Dict("Pets", "Pets", "de.gif", "en.gif", "Active", ("Hund", "dog"));
        // Three copies of one good package; each is broken a different way below.
        string noSettings = TestData.MakeZip(folder, "nosettings", pets);
        string noDb = TestData.MakeZip(folder, "nodb", pets);
        string noIcon = TestData.MakeZip(folder, "noicon", pets);
        string settings = Path.Combine(folder, "settings.xml");
        using (var package = new ICSharpCode.SharpZipLib.Zip.ZipFile(noIcon))
        {
            // Reads the package's own settings.xml, clears the icon and writes the result to a
            // separate file, which replaces the noicon zip's settings.xml in the next loop.
            var databases = (Databases)new XmlSerializer(typeof(Databases)).Deserialize(package.GetInputStream(package.GetEntry("settings.xml")));
            databases.DbList[0].Icon = null;
            using (var writer = new StreamWriter(settings))
                new XmlSerializer(typeof(Databases)).Serialize(writer, databases);
        }
        // Each tuple names the entry to delete and, for noicon, the file added back as
        // settings.xml.
        foreach (var (zip, remove, add) in new[] { (noSettings, "settings.xml", null), (noDb, "Pets.db", null), (noIcon, "settings.xml", settings) })
        {
            using var package = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip);
            package.BeginUpdate();
            package.Delete(remove);
            if (add != null)
                package.Add(add, "settings.xml");
            package.CommitUpdate();
        }

        // Only the package without its database gives the licence message; the other two give the
        // general import error.
        foreach (var (zip, message) in new[] { (noSettings, Texts.error_import), (noDb, Texts.error_import_lic), (noIcon, Texts.error_import) })
        {
            var page = TestData.ImportPage(mvm);
            Environment.SetEnvironmentVariable("ANDROID_PICK", zip);
            TestApp.Tap(page, "FileSelectBtn");
            // The output length before the tap marks where this import's lines start, so the exact
            // comparison sees only this pass's alert.
            int printed = TestApp.Printed.Length;
            TestApp.Tap(page, "DBCreationBtn");
            TestApp.WaitFor(() => TestApp.Printed.IndexOf("ALERT ", printed) >= 0, "the import's alert");

            Assert.Equal("ALERT " + Texts.alert_error + ": " + message + "\n", TestApp.Printed.Substring(printed));
            // The picked zip stays in the cache's picked folder, exactly once at whatever depth.
            Assert.Single(Directory.GetFiles(Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, "picked"), Path.GetFileName(zip), SearchOption.AllDirectories));
            Assert.True(page.FindByName<View>("selectionStack").IsVisible);
            Assert.False(page.FindByName<View>("activityStack").IsVisible);
            Assert.IsType<ImportTabbedPage>(TestApp.Pages[^1]);
        }
        Assert.Empty(SettingsXml());
    }

    [Fact]
    public void ALicencedPackageImportedOfflineIsListedInactiveAndAsksForRegistration()
    {
        var mvm = TestApp.Start();
        string zip = TestData.MakeZip(Directory.CreateTempSubdirectory("aio-zips-").FullName, "birds", new TestData.Dict("Birds", "Birds", "de.gif", "en.gif", "AIOBIR", ("Adler", "<b>eagle</b>")));
        // The offline import page is taken from the tabs of the ImportTabbedPage on top.
        var page = ((ImportTabbedPage)TestApp.Pages[^1]).Children.OfType<OfflineImportPage>().Single();
        Environment.SetEnvironmentVariable("ANDROID_PICK", zip + ":" + zip);
        TestApp.Tap(page, "FileSelectBtn");
        TestApp.Tap(page, "DBImportBtn");
        // A licensed package ends by showing the registration list popup, not the main page, so
        // the test waits for that.
        TestApp.WaitFor(() => TestApp.Popups.Any(p => p is RegisterListPopupPage), "the registration list");

        Assert.Contains("ALERT " + Texts.alert_success + ": " + Texts.creation_success, TestApp.Printed);
        AssertPackageMoved("birds", "Birds");
        var db = Assert.Single(SettingsXml());
        // AIOBIR leaves the dictionary inactive in settings.xml and in memory, and no SQLite
        // connection is opened for it.
        Assert.Equal(("Birds", "birds", false), (db.Name, db.Folder, db.Active));
        Assert.False(mvm.databaseModel.databases.DbList.Single().Active);
        Assert.Empty(mvm.databaseModel.SQLiteConnections);

        // Imported again, the user keeps the earlier one: the page is ready for another pick.
        TestApp.Tap(page, "ResetBtn");
        Environment.SetEnvironmentVariable("ANDROID_ALERT_ANSWER", "cancel");
        TestApp.Tap(page, "FileSelectBtn");
        TestApp.Tap(page, "DBImportBtn");
        Assert.Contains("ALERT " + Texts.alert_message + ": " + string.Format(Texts.creation_existingDB, "Birds" + Environment.NewLine), TestApp.Printed);
        // After the refusal the page is no longer busy and shows its selection controls again, and
        // Birds is still listed once.
        Assert.False(mvm.IsBusy);
        Assert.True(page.FindByName<View>("selectionStack").IsVisible);
        Assert.Single(SettingsXml());
    }
}
