/*
 * Starts the app with two dictionaries imported from one CSV, so both match the same words. It
 * then drives the selection pages through their buttons, switches and row context actions. Each
 * change is checked in three places: which dictionaries a search hits, the Active flags in the
 * model, and settings.xml under the library's Databases folder. The dictionary test runs on a
 * phone and on a tablet, which open different pages.
 */
using System.Reflection;
using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Microsoft.Maui.Controls.Internals;
using Xunit;

namespace AIO_App.Tests;

// Dictionary selection (phone and tablet page) and language selection, opened from MainPage's
// bottom bar as the user's taps do.
public class SelectionTests
{
    const string Csv = "haus;house\nhund;dog\n";

    static string SettingsXml => File.ReadAllText(Path.Combine(TestApp.Library, "Databases", "settings.xml"));

    // Starts the app (phone or tablet) with the dictionaries Alpha (de→en) and Beta (en→de).
    static MainViewModel StartWithTwo(bool tablet)
    {
        // A fresh home comes first, so Start, told not to make one, runs with the idiom set in
        // between.
        TestApp.NewHome();
        if (tablet)
            Environment.SetEnvironmentVariable("ANDROID_IDIOM", "Tablet");
        var mvm = TestApp.Start(newHome: false);
        TestData.ImportCsv(mvm, "Alpha", Csv, "de.gif", "en.gif");
        TestData.ImportCsv(mvm, "Beta", Csv, "en.gif", "de.gif");
        return mvm;
    }

    // Taps the page's button that shows the text.
    static void TapText(Page page, string text)
    {
        page.GetVisualTreeDescendants().OfType<Button>().Single(b => b.Text == text).SendClicked();
        TestApp.Settle();
    }

    // The list row of the named dictionary, as the list shows it.
    static ViewCell Row(Page page, string name)
    {
        var list = page.GetVisualTreeDescendants().OfType<ListView>().Single();
        // The templated cell at the dictionary's index in ItemsSource is its row.
        var index = list.ItemsSource.Cast<Database>().ToList().FindIndex(d => d.Name == name);
        return (ViewCell)list.TemplatedItems[index];
    }

    // Picks the row's context action with the text.
    static void Act(Page page, string name, string action)
    {
        ((IMenuItemController)Row(page, name).ContextActions.Single(m => m.Text == action)).Activate();
        TestApp.Settle();
    }

    // Types the word into MainPage's search bar; the dictionaries of the hits.
    static string[] Search(MainViewModel mvm, string word) => TestApp.Type(mvm, word).Select(r => r.Split('@')[1]).Distinct().Order().ToArray();

    static Page OpenDatabaseSelection()
    {
        TestApp.TapView(TestApp.Pages[0].FindByName<Image>("DatabaseSelectionImage"));
        return TestApp.Pages[^1];
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DictionariesAreSwitchedShownEditedAndDeleted(bool tablet)
    {
        var mvm = StartWithTwo(tablet);
        Assert.Equal(new[] { "Alpha", "Beta" }, Search(mvm, "haus"));

        var page = OpenDatabaseSelection();
        Assert.IsType(tablet ? typeof(TabletDatabaseSelectionPage) : typeof(DatabaseSelectionPage), page);
        // Turning a row's switch off takes effect only on Apply, which returns to MainPage; Beta
        // stays in settings.xml but is inactive.
        Row(page, "Beta").View.GetVisualTreeDescendants().OfType<Switch>().Single().IsToggled = false;
        TapText(page, Texts.dbselection_apply);
        Assert.IsType<MainPage>(TestApp.Pages[^1]);
        Assert.Equal(new[] { "Alpha" }, Search(mvm, "haus"));
        Assert.Contains("<Name>Beta</Name>", SettingsXml);
        Assert.False(mvm.databaseModel.databases.DbList.Single(d => d.Name == "Beta").Active);

        page = OpenDatabaseSelection();
        // The enable button, followed by Apply, makes Beta searchable again.
        TapText(page, Texts.dbselection_enable);
        TapText(page, Texts.dbselection_apply);
        Assert.Equal(new[] { "Alpha", "Beta" }, Search(mvm, "haus"));

        page = OpenDatabaseSelection();
        Act(page, "Alpha", Texts.dbselection_impressum);
        var info = Assert.IsType<ImpressumPopupPage>(Assert.Single(TestApp.Popups));
        // The impressum shown is the dictionary's HTML file in its own folder under Databases.
        Assert.EndsWith(Path.Combine("Databases", "Alpha", "Alpha.html"), ((UrlWebViewSource)info.FindByName<WebView>("ImpressumWebView").Source).Url);
        // The popup is closed through the Mopups service directly.
        Mopups.Services.MopupService.Instance.PopAsync();
        TestApp.Settle();

        Act(page, "Alpha", Texts.dbselection_alter);
        var alter = Assert.IsType<AlterationPage>(TestApp.Pages[^1]);
        alter.FindByName<Entry>("DBNameEntry").Text = "Gamma";
        TestApp.Tap(alter, "DBCreationBtn");
        // After the rename, the same selection page instance is back on top, and the new name is
        // saved and searched.
        Assert.Same(page, TestApp.Pages[^1]);
        Assert.Contains("<Name>Gamma</Name>", SettingsXml);
        Assert.Equal(new[] { "Beta", "Gamma" }, Search(mvm, "haus"));

        Act(page, "Beta", Texts.dbselection_delete);
        // Deleting prints a confirmation alert that names Beta. Beta's folder, settings entry and
        // list row are gone before Apply is tapped.
        Assert.Contains("ALERT " + Texts.alert_confirm + ": " + Texts.confirm_delete + "Beta", TestApp.Printed);
        Assert.False(Directory.Exists(Path.Combine(TestApp.Library, "Databases", "Beta")));
        Assert.DoesNotContain("<Name>Beta</Name>", SettingsXml);
        Assert.Equal(new[] { "Gamma" }, page.GetVisualTreeDescendants().OfType<ListView>().Single().ItemsSource.Cast<Database>().Select(d => d.Name));
        TapText(page, Texts.dbselection_apply);
        Assert.Equal(new[] { "Gamma" }, Search(mvm, "haus"));
    }

    [Fact]
    public void ALanguageFilterLeavesOnlyThatSourceLanguageActiveAndIsSaved()
    {
        var mvm = StartWithTwo(tablet: false);

        TestApp.TapView(TestApp.Pages[0].FindByName<Image>("LanguageSelectionImage"));
        var page = Assert.IsType<LanguageSelectionPage>(TestApp.Pages[^1]);
        // With the filter on and a language cell tapped, Apply saves the filter. Only the
        // dictionary whose source flag matches stays active, here Beta with en.gif.
        page.FindByName<Switch>("FilterSwitch").IsToggled = true;
        TestApp.TapView(page.FindByName<StackLayout>("LanCell20"));
        TestApp.Tap(page, "ApplyButton");

        Assert.IsType<MainPage>(TestApp.Pages[^1]);
        Assert.True(Settings.Current.b_LanguageFilter);
        Assert.Equal("en.gif", Settings.Current.str_SrcLangFilter);
        // Only one language cell was tapped, so the target filter stays empty.
        Assert.Equal("", Settings.Current.str_TarLangFilter);
        Assert.Equal(new[] { "Beta" }, mvm.databaseModel.databases.DbList.Where(d => d.Active).Select(d => d.Name));
        Assert.Equal(new[] { "Beta" }, Search(mvm, "haus"));
        // Alpha's deactivation is written to settings.xml.
        Assert.Contains("<Active>false</Active>", SettingsXml);
    }
}
