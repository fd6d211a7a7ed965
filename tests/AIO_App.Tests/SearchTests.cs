/*
 * Builds two imported dictionaries and drives them as the user's taps would. Typing fills
 * MainViewModel.SearchResults, and the results are compared as headword@dictionary strings.
 * Tapping a result opens EntryPage on a phone or fills the main page's pane on a tablet. Links in
 * the entry's WebView are followed through its Navigating hook. The toolbar's search mode, the
 * history popup and the clipboard search each start a new search.
 */
using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Android.Host;
using Xunit;

namespace AIO_App.Tests;

// Search, search options, entries and links, history and clipboard search, driven from
// MainPage's search bar, its results list, the toolbar and EntryPage.
public class SearchTests
{
    // Alpha (de→en) and Beta (en→de), imported through ImportPage; Wort16's entry holds the links.
    static MainViewModel StartWithDictionaries()
    {
        var mvm = TestApp.Start();
        // Makes Wort01 to Wort20 with two-digit numbers so they sort in order. Only Wort16 gets
        // links: to Apfel, to Haus∑Beta and to Nichts, which is not a headword.
        TestData.ImportCsv(mvm, "Alpha", "Haus;<p>house</p>\nHausboot;<p>houseboat</p>\na;<p>letter a</p>\nApfel;<p>apple</p>\nBaumhaus;<p>treehouse</p>\n"
            + string.Concat(Enumerable.Range(1, 20).Select(i => $"Wort{i:00};<p>w{i:00}</p>" + (i == 16 ? "<a href=\"Apfel\">a</a> <a href=\"Haus∑Beta\">b</a> <a href=\"Nichts\">c</a>\n" : "\n"))));
        TestData.ImportCsv(mvm, "Beta", "Haustür;<p>front door</p>\nHaus;<p>home</p>\n", "en.gif", "de.gif");
        return mvm;
    }

    static MainPage Main => (MainPage)TestApp.Pages[0];

    static void Menu(Page page, string text) => ((IMenuItemController)page.ToolbarItems.Single(i => i.Text == text)).Activate();

    static void TapResult(MainViewModel mvm, string result)
    {
        // The row is found by the result's position in SearchResults, which the ListView shows in
        // the same order.
        Main.FindByName<ListView>("lv1").NotifyRowTapped(mvm.SearchResults.ToList().FindIndex(r => r.str_Result == result));
        TestApp.Settle();
    }

    static WebView Web(Page page) => page.GetVisualTreeDescendants().OfType<WebView>().Single();
    static string Html(Page page) => ((HtmlWebViewSource)Web(page).Source).Html;

    // The WebView asks the page before it follows a tapped link, with the link resolved against the base URL.
    static bool FollowLink(Page page, string href)
    {
        var web = Web(page);
        // The href is escaped and appended to the source's BaseUrl, as the WebView would resolve
        // it. Navigating returns whether the page cancelled the navigation.
        bool cancelled = ((IWebView)web).Navigating(WebNavigationEvent.NewPage, ((HtmlWebViewSource)web.Source).BaseUrl + Uri.EscapeDataString(href));
        TestApp.Settle();
        return cancelled;
    }

    [Fact]
    public void TypingSearchesEveryActiveDictionarySortedWithShortTermAndWildcard()
    {
        var mvm = StartWithDictionaries();

        // Results from both dictionaries are sorted by headword, then by dictionary, so equal
        // headwords such as Haus appear once per dictionary.
        Assert.Equal(new[] { "Haus@Alpha", "Haus@Beta", "Hausboot@Alpha", "Haustür@Beta" }, TestApp.Type(mvm, "haus"));
        // A one-letter term matches only the exact headword a, and not Apfel, which merely starts
        // with it.
        Assert.Equal(new[] { "a@Alpha" }, TestApp.Type(mvm, "a"));
        var substring = new[] { "Baumhaus@Alpha", "Haus@Alpha", "Haus@Beta", "Hausboot@Alpha", "Haustür@Beta" };
        // A leading * or % turns the prefix search into a substring search, which adds Baumhaus;
        // both give the same list.
        Assert.Equal(substring, TestApp.Type(mvm, "*haus"));
        Assert.Equal(substring, TestApp.Type(mvm, "%haus"));
    }

    [Fact]
    public void AndThenOrFromTheToolbarChangeTheResultsOfTheSameWordsAndClearTheHistory()
    {
        var mvm = StartWithDictionaries();
        // In the default mode the two words find nothing.
        Assert.Empty(TestApp.Type(mvm, "boot haus"));

        Menu(Main, Texts.menu_settings);
        // Picking And in the settings popup searches the same words again and keeps only Hausboot,
        // which holds both words.
        Assert.Equal(new[] { "Hausboot@Alpha" }, TestApp.Searched(mvm, () => TestData.TapRow<string>(TestApp.Popups[^1], o => o == Texts.settings_and)));
        TapResult(mvm, "Hausboot");
        TestApp.Nav.PopAsync();
        TestApp.Settle();
        Assert.Single(History.HistoryItems);

        Menu(Main, Texts.menu_settings);
        Assert.Equal(new[] { "Haus@Alpha", "Haus@Beta", "Hausboot@Alpha", "Haustür@Beta" }, TestApp.Searched(mvm, () => TestData.TapRow<string>(TestApp.Popups[^1], o => o == Texts.settings_or)));
        // Switching to Or searched again, emptied the history made by opening Hausboot, and closed
        // the popup.
        Assert.Empty(History.HistoryItems);
        Assert.Empty(TestApp.Popups);
    }

    [Fact]
    public void ASelectedResultOpensItsEntriesWhoseArrowsAndLinksWorkAndOnATabletThePane()
    {
        var mvm = StartWithDictionaries();
        TestApp.Type(mvm, "wort");
        TapResult(mvm, "Wort01");
        var entry = Assert.IsType<EntryPage>(TestApp.Pages[^1]);
        Assert.Contains("<p>w01</p>", Html(entry));
        Assert.Contains("<p>w15</p>", Html(entry));
        // EntryPage shows the tapped entry and the 14 after it, Wort01 to Wort15; the right arrow
        // selects Wort16 and shows the rest, up to Wort20.
        Assert.DoesNotContain("<p>w16</p>", Html(entry));

        TestApp.TapView(entry.FindByName<View>("img_right"));
        Assert.Equal("Wort16", mvm.SearchResult_selectedItem.str_Result);
        Assert.Contains("<p>w16</p>", Html(entry));
        Assert.Contains("<p>w20</p>", Html(entry));

        // true means the page cancelled the WebView's navigation and rendered the target entry
        // itself.
        Assert.True(FollowLink(entry, "Apfel"));
        Assert.Contains("<p>apple</p>", Html(entry));
        // Following Haus∑Beta shows Beta's entry, home, and not Alpha's house.
        FollowLink(entry, "Haus∑Beta");
        Assert.Contains("<p>home</p>", Html(entry));
        Assert.DoesNotContain("<p>house</p>", Html(entry));
        // A link to a missing headword alerts error_link and leaves the shown entry and the
        // two-page stack as they were.
        FollowLink(entry, "Nichts");
        Assert.Contains("ALERT " + Texts.alert_error + ": " + Texts.error_link, TestApp.Printed);
        Assert.Contains("<p>home</p>", Html(entry));
        Assert.Equal(2, TestApp.Pages.Count);

        Environment.SetEnvironmentVariable("ANDROID_IDIOM", "Tablet");
        // The restart uses the tablet idiom and keeps the home, and with it both dictionaries. A
        // tapped result then stays on MainPage, and the pane gets a full HTML document.
        mvm = TestApp.Start(newHome: false);
        TestApp.Type(mvm, "haus");
        TapResult(mvm, "Hausboot");
        Assert.Single(TestApp.Pages);
        Assert.StartsWith("<!DOCTYPE html>", Html(Main));
        Assert.Contains("<p>houseboat</p>", Html(Main));
        Assert.Contains("<p>front door</p>", Html(Main));
        Assert.DoesNotContain("<p>house</p>", Html(Main));
    }

    [Fact]
    public void TheHistorySearchesAPickedPhraseAgainAndTheClipboardIsSearched()
    {
        var mvm = StartWithDictionaries();
        TestApp.Type(mvm, "haus");
        TapResult(mvm, "Hausboot");
        TestApp.Nav.PopAsync();
        TestApp.Settle();
        TestApp.Type(mvm, "apfel");

        Menu(Main, Texts.menu_history);
        TestApp.Settle();
        var history = Assert.IsType<HistoryPopupPage>(TestApp.Popups[^1]);
        // Only Hausboot was opened, so it alone is in the history; typing apfel without opening
        // anything added nothing.
        Assert.Equal(new[] { "Hausboot" }, History.HistoryItems.Select(h => h.Result.str_DisplayedResult));
        // Picking the history row searches again, giving the same results as typing haus, reopens
        // Hausboot's entry and closes the popup.
        Assert.Equal(new[] { "Haus@Alpha", "Haus@Beta", "Hausboot@Alpha", "Haustür@Beta" }, TestApp.Searched(mvm, () => TestData.TapRow<HistoryItem>(history, h => true)));
        Assert.Empty(TestApp.Popups);
        Assert.Contains("<p>houseboat</p>", Html(Assert.IsType<EntryPage>(TestApp.Pages[^1])));

        Environment.SetEnvironmentVariable("ANDROID_CLIPBOARD", "apfel");
        TestApp.Nav.PopAsync();
        TestApp.Settle();
        // The clipboard text comes from ANDROID_CLIPBOARD and is searched like typed text.
        Assert.Equal(new[] { "Apfel@Alpha" }, TestApp.Searched(mvm, () => Menu(Main, Texts.search_clipboard)));

        // With Alpha switched off, the picked phrase is searched again and nothing is opened.
        mvm.databaseModel.databases.DbList.Single(d => d.Name == "Alpha").Active = false;
        // OpenConnections makes the changed Active flag take effect on the open connections.
        mvm.databaseModel.OpenConnections();
        Menu(Main, Texts.menu_history);
        TestApp.Settle();
        // Only Beta is searched now, and since Hausboot is in Alpha, no EntryPage is pushed.
        Assert.Equal(new[] { "Haus@Beta", "Haustür@Beta" }, TestApp.Searched(mvm, () => TestData.TapRow<HistoryItem>(TestApp.Popups[^1], h => true)));
        Assert.Single(TestApp.Pages);
    }
}
