using AIO_App.Helpers;
using Microsoft.Maui.Handlers;

namespace AIO_App;

public partial class ImpressumPopupPage
{
    /// <summary>
    /// Shows the database's bundled HTML notice, located at
    /// Databases/&lt;Folder&gt;/&lt;DB&gt;.html under the Library folder beside Documents.
    /// </summary>
    public ImpressumPopupPage(Database database)
	{
        InitializeComponent();
        // Mapping is registered before the view gets its source so file access is enabled when the
        // handler is created.
        ModifyWebview();

        if (DeviceInfo.Idiom != DeviceIdiom.Phone)
        {
            ImpressumWebView.WidthRequest = 800;
        }

        string sPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ".." , "Library", "Databases"), database.Folder);
        try
        {
        string path;
        if(DeviceInfo.Platform == DevicePlatform.Android)
                path = Path.Combine("file://" + sPath, database.DB + ".html");
             else
                path = Path.Combine(sPath, database.DB + ".html");

            var htmlSource = new UrlWebViewSource
            {
                Url = path

            };
            ImpressumWebView.Source = htmlSource;
        }
        catch
        {
            Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_impressum, AIO_AppMaui.Resources.Texts.alert_ok);
            return;
        }

        // Web links leave the popup: http and https URLs open in the system browser and in-view
        // navigation is cancelled; other schemes load normally.
        ImpressumWebView.Navigating += (sender, e) =>
        {
            if (e.Url.StartsWith("http")) {
                try
                {
         Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(e.Url));
                }
                catch (Exception)
                {
                    
                }
           
              // Cancel runs even when the launch throws, so the link never loads inside the popup.
              e.Cancel = true;
            }

        };
	}

    void ModifyWebview()
    {
        // Appending to the global mapper affects every WebView handler, limited here to MyWebView
        // by the type check.
        WebViewHandler.Mapper.AppendToMapping("MyCustomization", (Handler, View) =>
        {
            if (View is MyWebView)
            {
#if ANDROID
                Handler.PlatformView.Settings.AllowFileAccess = true;
#endif
            }
        });
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    protected override void OnAppearingAnimationBegin()
    {
        base.OnAppearingAnimationBegin();
    }

    protected override void OnAppearingAnimationEnd()
    {
        base.OnAppearingAnimationEnd();
    }

    protected override void OnDisappearingAnimationBegin()
    {
        base.OnDisappearingAnimationBegin();
    }

    protected override void OnDisappearingAnimationEnd()
    {
        base.OnDisappearingAnimationEnd();
    }

    protected override Task OnAppearingAnimationBeginAsync()
    {
        return base.OnAppearingAnimationBeginAsync();
    }

    protected override Task OnAppearingAnimationEndAsync()
    {
        return base.OnAppearingAnimationEndAsync();
    }

    protected override Task OnDisappearingAnimationBeginAsync()
    {
        return base.OnDisappearingAnimationBeginAsync();
    }

    protected override Task OnDisappearingAnimationEndAsync()
    {
        return base.OnDisappearingAnimationEndAsync();
    }

    protected override bool OnBackButtonPressed()
    {
        return base.OnBackButtonPressed();
    }

    protected override bool OnBackgroundClicked()
    {
        return base.OnBackgroundClicked();
    }
}
