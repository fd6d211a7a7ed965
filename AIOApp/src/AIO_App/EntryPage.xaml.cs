using System;
using AIO_App.Helpers;
using AIO_AppMaui.Resources;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Devices;
using Mopups.Services;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Plugin.InAppBilling;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Maui.Graphics;
using AIO_App.Models;
using Microsoft.Maui.Storage;

namespace AIO_App;

public partial class EntryPage : ToolBarPresetsPage
{
    MainViewModel mvm;
    MainPage mainPage;
    public EntryPage(List<string> Entries)
    {
        InitializeComponent();
        ModifyWebview();
        var tgrLeft = new TapGestureRecognizer();
        tgrLeft.Tapped += TappedLeft;
        var tgrRight = new TapGestureRecognizer();
        tgrRight.Tapped += TappedRight;
        img_left.GestureRecognizers.Add(tgrLeft);
        img_right.GestureRecognizers.Add(tgrRight);
        string HTML;
        if (Entries == null) 
            HTML = "";
        else
            HTML = GetHTML(Entries);

        string str_baseUrl;
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            // Android loads the HTML directly, with a base URL pointing next to the documents
            // folder so that relative image paths resolve.
            str_baseUrl = Path.Combine("file://" + Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library/img/");
            var htmlSource = new HtmlWebViewSource { Html = HTML, BaseUrl = str_baseUrl };
            webV.Source = htmlSource;
        }
        else
        {
            str_baseUrl = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "img/");
            // Other platforms write the HTML to result.html in the image folder and load it by
            // URL, so relative image paths resolve there. Empty content is not written here,
            // although UpdateEntry writes it.
            if (HTML != "")
            {
                File.WriteAllText(Path.Combine(str_baseUrl, "result.html"), HTML, Encoding.UTF8);
                var UrlSource = new UrlWebViewSource { Url = Path.Combine(str_baseUrl, "result.html") };
                webV.Source = UrlSource;
            }
        }

        

        webV.Navigating += (sender, e) =>
        {
            // Navigations to the page's own base URL or to the generated result.html fire when
            // content is loaded and are let through; everything else is treated as a tapped link.
            if (e.Url == str_baseUrl || e.Url == DependencyService.Get<IBaseUrl>().Get() || e.Url.Contains("data:text/html") || e.Url.EndsWith("Library/img/") || e.Url.EndsWith("AIO_App.iOS.app/") || e.Url.EndsWith("result.html"))
                return;
          
            if (e.Url.Contains(".png"))
            {
                string strpng = e.Url.Replace(str_baseUrl, "");
                strpng = HttpUtility.UrlDecode(strpng);
                // Image links carry a "∑" suffix; only the part before it is the file name. If the
                // URL has no "∑", IndexOf returns -1 and Substring throws.
                strpng = strpng.Substring(0, strpng.IndexOf("∑"));
                MopupService.Instance.PushAsync(new ImagePopupPage(strpng));
                e.Cancel = true;
                return;
            }

            // The view model and main page are resolved lazily on the first link tap. If that
            // fails the navigation is not cancelled, so the WebView follows the link itself.
            if (mvm == null || mainPage == null)
                if (!SetMainPageAndViewModel())
                    return;
            e.Cancel = true;
            // Clears the list selection so the main list does not keep pointing at the previous
            // entry once a linked entry is shown.
            mainPage.FindByName<ListView>("lv1").SelectedItem = null;

            // The link target is the last path segment. "*" is removed and "%20" is decoded before
            // the full URL decode.
            string str_url = e.Url.Substring(e.Url.LastIndexOf("/")+1);
            string str_book = "";
            str_url = str_url.Replace("*", "");
            str_url = str_url.Replace("%20", " ");
            str_url = HttpUtility.UrlDecode(str_url);
            if (String.IsNullOrEmpty(str_url)) return;
            // "name∑book" means look the entry up in that book, e.g. "Foo∑Bar" gives url "Foo" and
            // book "Bar".
            if (str_url.Contains("∑"))
            {
                int index = str_url.IndexOf("∑");
                str_book = str_url.Substring(index + 1);
                str_url = str_url.Substring(0, index);
            }
            var result = new List<string>();

            string stylesheets = string.Empty;
            stylesheets += "<!DOCTYPE html><html><head>";
            stylesheets += mvm.databaseModel.GetStyleSheets();
            stylesheets += "</head><header><meta name='viewport' content='width=device-width, initial-scale=1.0, maximum-scale=1.0, minimum-scale=1.0, user-scalable=no'><style>img{max-width:100%}</style></header><body>";
            result.Add(stylesheets);
            
            if (!String.IsNullOrEmpty(str_book)) 
            {
                result.AddRange(mvm.databaseModel.GetLinkedEntryFromDB(str_url, str_book));
                // The list already holds the stylesheet header. A count of 2 means the book lookup
                // added exactly one item, which is taken as "not found", so a lookup without the
                // book is tried.
                if (result.Count == 2) 
                {
                    result.AddRange(mvm.databaseModel.GetLinkedEntry(str_url));
                }
            }
            else
            {
                result.AddRange(mvm.databaseModel.GetLinkedEntry(str_url));
                result.Add("</body></html>");
            }
            // Two items after both lookups is treated as no entry found; an error is shown and
            // nothing is added to the history.
            if (result.Count == 2)
            {
                App.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.error_link, Texts.alert_ok);
                return;
            }
            //Log to History
            var item = new HistoryItem(new SearchResult("Link: " + str_url, "", "", "",mvm.TextColor), "", false,false, new LinkHistoryItem(str_book, str_url));
            History.AddToHistory(item);

            var HTML = GetHTML(result);
            var htmlSource = new HtmlWebViewSource { Html = HTML, BaseUrl = str_baseUrl };
            webV.Source = htmlSource;

           

        };
    }

    private bool SetMainPageAndViewModel() 
    {
        try
        {
        // Throws when MainPage is not a NavigationPage or the root is not a MainPage. The catch
        // turns any failure into false.
        NavigationPage navPage = (Application.Current.MainPage as NavigationPage);
        mainPage = navPage.RootPage as MainPage;
        mvm = mainPage.BindingContext as MainViewModel;
            return true;
        }
        catch { return false; }
    }

    public void UpdateEntry(List<string> uEntries)
    {
        string HTML;
        if (uEntries == null)
            HTML = "";
        else
            HTML = GetHTML(uEntries);
        string str_baseUrl;
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            str_baseUrl = Path.Combine("file://" + Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library/img/");
            var htmlSource = new HtmlWebViewSource { Html = HTML, BaseUrl = str_baseUrl };
            webV.Source = htmlSource;
        }
        else
        {
            str_baseUrl = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "img/");
            File.WriteAllText(Path.Combine(str_baseUrl, "result.html"), HTML, Encoding.UTF8);
            var UrlSource = new UrlWebViewSource { Url = Path.Combine(str_baseUrl, "result.html") };
            webV.Source = UrlSource;
        }
    }

    private string GetHTML(List<string> entries)
    {
        string HTML = string.Empty;
        for (int i = 0; i < entries.Count; i++)
        {
            HTML += entries[i];
            
        }
        return HTML;
    }

    void TappedLeft(object sender, EventArgs e)
    {
        int jump;
        // The step size is 15 results on phones and 30 on other devices.
        if (DeviceInfo.Idiom == DeviceIdiom.Phone) jump = 15;
        else jump = 30;
        // The return value of SetMainPageAndViewModel is ignored here, so mvm can still be null on
        // the next line.
        if (mvm == null) SetMainPageAndViewModel();
        if (mvm.SearchResults.Count == 0) return;

        int index = mvm.SearchResults.IndexOf(mvm.SearchResult_selectedItem);
        // At index 0 nothing moves. An index below the step size clamps to the first result, e.g.
        // index 10 with a step of 15 gives 0.
        if (index == 0) return;
        if (index < jump)
        {
            mvm.SearchResult_selectedItem = mvm.SearchResults[0];
        }
        else
        {
            mvm.SearchResult_selectedItem = mvm.SearchResults[index - jump];
        }

    }
    void TappedRight(object sender, EventArgs e)
    {
        int jump;
        if (DeviceInfo.Idiom == DeviceIdiom.Phone) jump = 15;
        else jump = 30;
        if (mvm == null) SetMainPageAndViewModel();
        if (mvm.SearchResults.Count == 0) return;

        int index = mvm.SearchResults.IndexOf(mvm.SearchResult_selectedItem);
        // No wrap or clamp going right: if fewer than the step size remain, the selection stays
        // where it is.
        if (index == mvm.SearchResults.Count - 1 || index+ jump >= mvm.SearchResults.Count) return;

        mvm.SearchResult_selectedItem = mvm.SearchResults[index+ jump];


    }

    /// <summary>
    /// This function modifies the way the Webview handles file accesses.
    /// This is important for showing Images saved in Local Folders.
    /// </summary>
    private void ModifyWebview()
    {
        // The mapping is appended every time a page is constructed. It applies only to MyWebView
        // instances and enables file access on the platform view.
        WebViewHandler.Mapper.AppendToMapping("MyCustomization", (handler, view) =>
        {
            if (view is MyWebView)
            {
#if ANDROID
                handler.PlatformView.Settings.AllowFileAccess = true;
#endif
            }
        });
    }

}
