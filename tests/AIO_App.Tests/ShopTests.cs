/*
 * Starts the app under a chosen UI culture, which decides the shop's catalogue. Downloads start
 * either from the shop list or straight through MainViewModel.StartDownload. Zips made by
 * TestData.MakeZip are fetched and imported, and the queue, mvm.downloads, empties as downloads
 * end, which the tests wait on. Failures are checked through printed alerts, an empty queue and an
 * empty dictionary list.
 */
using System.Globalization;
using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Xunit;

namespace AIO_App.Tests;

// The shop: the catalogue of the UI language, its filter, downloads from the local download
// server ($SHOP_DOWNLOAD_DIR served on the port that Assets/ShopDB.xml's links name) and the queue.
public class ShopTests
{
    internal static string DownloadDir => Environment.GetEnvironmentVariable("SHOP_DOWNLOAD_DIR");

    /// <summary>Starts the app under the given UI culture; it shows the import tabs, the shop first.</summary>
    internal static MainViewModel StartIn(string culture)
    {
        // The culture is set only around Start and is restored in finally, even if Start throws.
        // Later code runs under the previous culture, while the started app keeps the catalogue
        // chosen at start.
        var previous = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        try { return TestApp.Start(); }
        finally { CultureInfo.CurrentUICulture = previous; }
    }

    /// <summary>
    /// The import tabs are the top page, and the shop is their single ShopPage child.
    /// </summary>
    internal static ShopPage Shop() => ((ImportTabbedPage)TestApp.Pages[^1]).Children.OfType<ShopPage>().Single();

    static List<string> Listed(ShopPage shop) => shop.FindByName<ListView>("DBList").ItemsSource.Cast<ShopDB>().Select(s => s.Name).ToList();

    /// <summary>Taps the shop's row of the dictionary and its Download button.</summary>
    internal static void Download(string name)
    {
        TestData.TapRow<ShopDB>(Shop(), s => s.Name == name);
        TestApp.Tap(Assert.IsType<DownloadPopupPage>(TestApp.Popups[^1]), "DownloadBtn");
    }

    /// <summary>
    /// Active is the default licence text; with it a download ends in an active dictionary, unlike
    /// the prefixes that RegistrationTests passes.
    /// </summary>
    static TestData.Dict Dict(string db, string name, string licence = "Active") => new(db, name, "en.gif", "de.gif", licence, ("house", "<b>Haus</b>"));

    [Fact]
    public void TheShopListsTheUiLanguagesDictionariesAndTheFilterNarrowsThem()
    {
        StartIn("de-DE");
        var shop = Shop();
        Assert.Equal(new[] { "Deutsch-Englisch Basis", "Deutsch-Französisch Basis" }, Listed(shop));
        // The filter matches franz inside Französisch whatever the case, so one of the two
        // dictionaries is left.
        shop.FindByName<SearchBar>("DbSearch").Text = "franz";
        Assert.Equal(new[] { "Deutsch-Französisch Basis" }, Listed(shop));

        StartIn("en-US");
        Assert.Equal(new[] { "English-French Basic", "English-German Basic" }, Listed(Shop()));
    }

    [Fact]
    public void ADownloadedDictionaryIsImportedAndListed()
    {
        var mvm = StartIn("en-US");
        TestData.MakeZip(DownloadDir, "EN_DE_Basic", Dict("EnDe", "English-German Basic"));

        Download("English-German Basic");
        // An empty queue marks the download as ended.
        TestApp.WaitFor(() => mvm.downloads.Count == 0, "the download to finish");

        Assert.Contains("ALERT " + Texts.alert_success + ": " + Texts.creation_success, TestApp.Printed);
        Assert.Contains(mvm.databaseModel.databases.DbList, d => d.Name == "English-German Basic" && d.Folder == "EN_DE_Basic" && d.Active);
        // The import also opened a connection for the new dictionary.
        Assert.Contains(mvm.databaseModel.SQLiteConnections, c => c.str_Name == "English-German Basic");
    }

    [Fact]
    public void OfThreeDownloadsTwoRunAndTheThirdWaitsUntilOneEnds()
    {
        var mvm = StartIn("en-US");
        TestData.MakeZip(DownloadDir, "EN_DE_Basic", Dict("EnDe", "English-German Basic"));
        TestData.MakeZip(DownloadDir, "EN_FR_Basic", Dict("EnFr", "English-French Basic"));
        TestData.MakeZip(DownloadDir, "DE_EN_Basis", Dict("DeEn", "Deutsch-Englisch Basis"));

        // The third is started from outside the shop list, which shows one language only.
        mvm.StartDownload("http://127.0.0.1:8765/EN_DE_Basic.zip", "English-German Basic");
        mvm.StartDownload("http://127.0.0.1:8765/EN_FR_Basic.zip", "English-French Basic");
        mvm.StartDownload("http://127.0.0.1:8765/DE_EN_Basis.zip", "Deutsch-Englisch Basis");
        // The queue keeps the order in which the downloads were started.
        Assert.Equal(new[] { "English-German Basic", "English-French Basic", "Deutsch-Englisch Basis" }, mvm.downloads.Select(d => d.Value.str_name));

        // Download_Lbl opens the progress popup. There the third name comes after the waiting
        // label, and the first two are listed.
        Shop().FindByName<Button>("Download_Lbl").SendClicked();
        var texts = Assert.IsType<DownloadProgressPopupPage>(TestApp.Popups[^1]).GetVisualTreeDescendants().OfType<Label>().Select(l => l.Text).ToList();
        Assert.True(texts.IndexOf("Deutsch-Englisch Basis") > texts.IndexOf(Texts.dl_waiting));
        Assert.Contains("English-German Basic", texts);
        Assert.Contains("English-French Basic", texts);

        // The first two are fetched while the main thread, which starts the third when one ends, has not run.
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Download");
        // Waits up to 30000 ms, that is 30 seconds, for both zips to reach Documents/Download.
        Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(folder, "EN_DE_Basic.zip")) && File.Exists(Path.Combine(folder, "EN_FR_Basic.zip")), 30000));
        Assert.False(File.Exists(Path.Combine(folder, "DE_EN_Basis.zip")));
        Assert.False(mvm.downloads[2].Value.b_downloading);

        TestApp.WaitFor(() => mvm.downloads.Count == 0, "the three downloads to finish");
        // Once the main thread runs, the third download starts, and all three dictionaries end up
        // active.
        Assert.Equal(3, mvm.databaseModel.databases.DbList.Count(d => d.Active));
    }

    [Fact]
    public void ADownloadWhoseFileIsMissingAlertsAndLeavesTheQueue()
    {
        var mvm = StartIn("en-US");
        // With the served zip gone, the server has nothing to send for this link.
        File.Delete(Path.Combine(DownloadDir, "EN_FR_Basic.zip"));

        Download("English-French Basic");
        TestApp.WaitFor(() => TestApp.Printed.Contains("ALERT " + Texts.alert_error + ": " + Texts.error_dlstart), "the error alert");

        Assert.Empty(mvm.downloads);
        Assert.Empty(mvm.databaseModel.databases.DbList);
        // NewInstance gives a fresh downloader, which shows the missing file raising
        // DLFileNotFoundException apart from the app's own instance.
        Assert.Throws<DLFileNotFoundException>(() => DependencyService.Get<IDownloadDB>(DependencyFetchTarget.NewInstance).DownloadFile("http://127.0.0.1:8765/EN_FR_Basic.zip"));
    }

    [Fact]
    public void WithoutNetworkADownloadAlertsAndStartsNothing()
    {
        var mvm = StartIn("en-US");
        // With ANDROID_NETWORK set to none, the device reports no network. The download is refused
        // before it is queued, and the alert joins error_dlstart and error_dlnetwork on two lines.
        Environment.SetEnvironmentVariable("ANDROID_NETWORK", "none");
        Download("English-German Basic");

        Assert.Contains("ALERT " + Texts.alert_error + ": " + Texts.error_dlstart + Environment.NewLine + Texts.error_dlnetwork, TestApp.Printed);
        Assert.Empty(mvm.downloads);
    }
}
