#if ANDROID
using Android.Content.PM;
#endif
using Mopups.Pages;
using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Microsoft.Maui.ApplicationModel;
using Plugin.InAppBilling;
using System.IO.Compression;

namespace AIO_App;

public partial class DownloadPopupPage : PopupPage
{
    MainViewModel MVM;
    ShopDB thisDB;
    IDownloadDB downloader;

    private object SOToRestore { get; set; }

    public DownloadPopupPage(ShopDB shopDB, MainViewModel mvm, bool b_purchased)
    {
        InitializeComponent();
        MVM = mvm;
        thisDB = shopDB;
        DlStack.BackgroundColor = MVM.BackgroundColor;
        DlLbl.Text = Texts.download_downloading;
        SwitchDL(MVM.IsFileDownloading(thisDB.DLlink));
        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
        {
            if (DeviceDisplay.Current.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
                DlStack.HeightRequest = (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - (100 * DeviceDisplay.MainDisplayInfo.Density);
            else
                DlStack.HeightRequest = (DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density) - (100 * DeviceDisplay.MainDisplayInfo.Density);
        }
        else 
        { 
            DlStack.HeightRequest= 400; 
            ImpressumWebView.WidthRequest= 500; 
        }
        DlGrid.HeightRequest = DlStack.HeightRequest;

        string l_BaseUrl;
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            DownloadBtn.Text = Texts.shop_dl;
            l_BaseUrl = DependencyService.Get<IBaseUrl>().Get() + shopDB.Info;
            ImpressumWebView.Source = new UrlWebViewSource { Url = l_BaseUrl };
        }
        else
        {
            DownloadBtn.Text= b_purchased? Texts.shop_dl: Texts.shop_buydl;
            l_BaseUrl = DependencyService.Get<IBaseUrl>().Get();
            ImpressumWebView.Source = new HtmlWebViewSource { Html = System.IO.File.ReadAllText(shopDB.Info), BaseUrl= l_BaseUrl };
        }
        ImpressumWebView.Navigating  += (sender, e) =>
        {
            if (e.Url.StartsWith("http"))
            {
                try
                {
                    Launcher.OpenAsync(new Uri(e.Url));
                }
                catch (Exception ex)
                {
                    // An unexpected error occurred. No browser may be installed on the device.
                }
                e.Cancel = true;
            }
        };
    }

    public void SwitchDL(bool b_toDL)
    {
        if (MVM.downloads.Count == 0)
            return;
        if (b_toDL)
        {
            BuyDlStack.IsVisible = false;
            DownloadingStack.IsVisible = true;
            downloader = MVM.downloads.First(x => x.Key == thisDB.DLlink).Value;
            ProgressLbl.BindingContext = downloader;
            ProgressLbl.SetBinding(Label.TextProperty, new Binding(".i_progress", converter: new DownloadProgressConverter()));
        }
        else
        {
            BuyDlStack.IsVisible = true;
            DownloadingStack.IsVisible = false;
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
        {
#if ANDROID
            SOToRestore = Platform.CurrentActivity.RequestedOrientation;
            Platform.CurrentActivity.RequestedOrientation = ScreenOrientation.Portrait;
#endif
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
        {
#if ANDROID
            if (SOToRestore is ScreenOrientation SO)
                Platform.CurrentActivity.RequestedOrientation = SO;
#endif
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
    }

    // The following methods can be overwritten.
    protected override void OnAppearingAnimationBegin() => base.OnAppearingAnimationBegin();

    protected override void OnAppearingAnimationEnd() => base.OnAppearingAnimationEnd();

    protected override void OnDisappearingAnimationBegin() => base.OnDisappearingAnimationBegin();

    protected override void OnDisappearingAnimationEnd() => base.OnDisappearingAnimationEnd();

    protected override Task OnAppearingAnimationBeginAsync() => base.OnAppearingAnimationBeginAsync();

    protected override Task OnAppearingAnimationEndAsync() => base.OnAppearingAnimationEndAsync();

    protected override Task OnDisappearingAnimationBeginAsync() => base.OnDisappearingAnimationBeginAsync();

    protected override Task OnDisappearingAnimationEndAsync() => base.OnDisappearingAnimationEndAsync();

	protected override bool OnBackButtonPressed() => base.OnBackButtonPressed();

	protected override bool OnBackgroundClicked() => base.OnBackgroundClicked();

    private async void DownloadBtn_Clicked(object sender, EventArgs e)
    {
        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            await Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.error_dlstart + Environment.NewLine + Texts.error_dlnetwork, Texts.alert_ok);
            return;
        }
        string folderName = thisDB.DLlink.Split('/').Last();
        folderName = folderName.Substring(0, folderName.IndexOf("."));
        List<Database> db_list = MVM.databaseModel.databases.DbList.Where(x => x.Folder == folderName).ToList();
        string databaseNames = string.Empty;
        if (db_list.Count > 0)
        {
            foreach (Database db in db_list)
                databaseNames += db.Name + Environment.NewLine;
            if (!await Application.Current.MainPage.DisplayAlert(Texts.alert_message,
                        string.Format(Texts.creation_existingDB, databaseNames), Texts.alert_ok, Texts.alert_cancel))
                return;
        }

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            MVM.StartDownload(thisDB.DLlink, thisDB.Name);
            SwitchDL(true);
        }
        else
        {
            bool b_toDL;
            if (!await WasItemPurchased(thisDB.ID)) 
                b_toDL = await PurchaseItem(thisDB.ID);
            else
                b_toDL = true;
            if (b_toDL)
            {
                MVM.StartDownload(thisDB.DLlink, thisDB.Name);
                SwitchDL(true);
            }
        }
    }

    public async Task<bool> WasItemPurchased(string productId)
    {
        var billing = Plugin.InAppBilling.CrossInAppBilling.Current;
        try
        {
            if (!await billing.ConnectAsync())
                return false;

            // check purchases
            var purchases = await billing.GetPurchasesAsync(Plugin.InAppBilling.ItemType.InAppPurchase);

            // check for null (if there was an error getting purchases, also see HandleError)
            if (purchases?.Any(p => p.ProductId == productId) ?? false)
                return true;
            return false;
        }
        catch (Plugin.InAppBilling.InAppBillingPurchaseException purchaseEx)
        {
            
        }
        catch (Exception ex)
        {
            // Something has gone wrong
        }
        finally
        {
            await billing.DisconnectAsync();
        }

        return false;
    }

    public async Task<bool> PurchaseItem(string productId)
    {
        var billing = Plugin.InAppBilling.CrossInAppBilling.Current;
        bool b_state = false;
        try
        {
            var connected = await billing.ConnectAsync();
            if (!connected)
            {
                //we are offline or can't connect, don't try to purchase
                return false;
            }

            var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase);
            if (purchase == null){}
            else
            {
                //possibility that a null came through.
                if (purchase.State == PurchaseState.Purchased)
                    b_state = true;
            }
        }
        catch (InAppBillingPurchaseException purchaseEx)
        {
        }
        catch (Exception ex)
        {
        }
        finally
        {
            await billing.DisconnectAsync();
        }
        return b_state;
    }

    private void BuyBtn_Clicked(object sender, EventArgs e)
    {
        
    }
}
