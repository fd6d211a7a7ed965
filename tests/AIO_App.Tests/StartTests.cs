/*
 * Starts the app in temporary HOME folders and checks what the start does. With no dictionary, it
 * raises an alert and leaves the import tabs above MainPage. With one dictionary imported, only
 * MainPage remains, with its search bar showing. It also checks how the device ID is stored and
 * what the platform services return. Start(newHome: false) reuses the HOME of the previous NewHome
 * or Start, so that call must come first.
 */
using AIO_App.Helpers;
using AIO_AppMaui.Resources;
using Xunit;

namespace AIO_App.Tests;

// The start and the Android services of the head, as MauiProgram registers them.
public class StartTests
{
    [Fact]
    public void WithoutDictionariesTheStartAlertsAndShowsTheImportTabs()
    {
        TestApp.NewHome();
        // NewHome clears ANDROID_ID, so the ID is set after it, and the start keeps both that HOME
        // and the variable.
        Environment.SetEnvironmentVariable("ANDROID_ID", "abc123");
        TestApp.Start(newHome: false);

        // The six-character ID "abc123" is padded with fourteen zeros to twenty characters.
        Assert.Equal("abc12300000000000000", Settings.Current.str_AndroidID);
        Assert.Contains("ALERT " + Texts.alert_message + ": " + Texts.error_noDbInApp, TestApp.Printed);
        Assert.IsType<MainPage>(TestApp.Pages[0]);
        var tabs = Assert.IsType<ImportTabbedPage>(TestApp.Pages[^1]);
        Assert.Equal(new[] { typeof(ShopPage), typeof(ImportPage), typeof(OfflineImportPage) }, tabs.Children.Select(c => c.GetType()));
        Assert.True(Settings.Current.b_FinishedLoading);
    }

    [Fact]
    public void WithADictionaryTheStartShowsTheSearchBarAndNoAlert()
    {
        // Start() makes a fresh HOME and the import writes the dictionary there, so the second
        // start in the same HOME finds it.
        TestData.ImportCsv(TestApp.Start(), "Mini", "Haus;house\nBaum;tree\nKatze;cat\n");
        TestApp.Start(newHome: false);

        Assert.DoesNotContain("ALERT", TestApp.Printed);
        Assert.IsType<MainPage>(Assert.Single(TestApp.Pages));
        Assert.True(TestApp.Pages[0].FindByName<View>("SearchBarStack").IsVisible);
    }

    [Fact]
    public void ANewDeviceIdIsCutToTwentyAndClearsTheRegistration()
    {
        TestApp.NewHome();
        TestApp.Start(newHome: false);
        Settings.Current.b_AppRegistered = true;
        Environment.SetEnvironmentVariable("ANDROID_ID", "0123456789abcdef0123456789");
        // The first start stored an ID; this 26-character one differs, is cut to its first twenty
        // characters, and resets the registration flag.
        TestApp.Start(newHome: false);
        Assert.Equal("0123456789abcdef0123", Settings.Current.str_AndroidID);
        Assert.False(Settings.Current.b_AppRegistered);
    }

    [Fact]
    public void ThePlatformServicesWork()
    {
        TestApp.Start();

        var shops = (ShopDBs)new System.Xml.Serialization.XmlSerializer(typeof(ShopDBs)).Deserialize(DependencyService.Get<IShopStream>().Get());
        Assert.Contains(shops.shopDBs, s => s.Lang == "DE");
        Assert.Contains(shops.shopDBs, s => s.Lang == "EN");
        Assert.True(new Jaldevia.LicenseCryptLib.LicenseCryptImpl().ImportParameters(new StreamReader(DependencyService.Get<IPubKeyStream>().Get()).ReadToEnd()));

        DependencyService.Get<IMessage>().ShortAlert("short");
        DependencyService.Get<IMessage>().LongAlert("long");
        // The toasts surface as "TOAST: " lines in the output that TestApp captures.
        Assert.Contains("TOAST: short", TestApp.Printed);
        Assert.Contains("TOAST: long", TestApp.Printed);

        Assert.Equal(Texts.help_url_droidphone, DependencyService.Get<IHelpUrl>().Get());
        Assert.Equal("file:///android_asset/", DependencyService.Get<IBaseUrl>().Get());
        Assert.Equal("image/*", DependencyService.Get<IImageType>().Get());
        Assert.True(Directory.Exists(DependencyService.Get<IDocuments>().Get()));

        string iconFolder = Path.Combine(TestApp.Home, "icons");
        Directory.CreateDirectory(iconFolder);
        // The default icon must land as data.png in the folder it is given, which is created
        // beforehand.
        DependencyService.Get<ICopyDefaultIcon>().CopyDefaultIcon(iconFolder);
        Assert.True(File.Exists(Path.Combine(iconFolder, "data.png")));
    }
}
