using AIO_App.Helpers;
using AIO_App.Models;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Mopups.Services;
using Plugin.InAppBilling;
using System.Linq;
#if ANDROID
using Android.Views;
#endif

namespace AIO_App;

public partial class ShopPage : ContentPage
{
    MainViewModel MVM;
    bool b_restorationRunning = false;
    bool b_getPurchasesRunning = false;

    Command<string>? searchTextChanged;

    List<ShopDB> filteredDictionaries;
    List<string> purchasedDbs;

    public Command SearchTextChangedCommand => searchTextChanged ??= new Command<string>((string text) =>
    {
        FilterDBs(text);
    });

    public ShopPage(MainViewModel mvm)
	{
		InitializeComponent();

        ModifySearchBar();

        if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            grid1.WidthRequest = 600;

        MVM = mvm;
        BindingContext = MVM;

        filteredDictionaries = new List<ShopDB>(MVM.Shops);

        DbSearch.BindingContext = this;
        DbSearch.Placeholder = AIO_AppMaui.Resources.Texts.shop_searchDicts;

        DBList.BindingContext = this;
        DBList.ItemsSource = filteredDictionaries;

        Title = AIO_AppMaui.Resources.Texts.import_TabTitle;
        Title_Lbl.Text = AIO_AppMaui.Resources.Texts.shop_title;
        Title_Lbl.TextColor = MVM.TextColor;
        BackgroundColor = MVM.BackgroundColor;
        DBList.BackgroundColor = MVM.ListColor;

        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            GetPurchasedItems();

            ToolbarItems.Add(new ToolbarItem
            {
                Text = AIO_AppMaui.Resources.Texts.shop_restore,
                Priority = 0,
                Order = ToolbarItemOrder.Primary,
            });

            ToolbarItems.ElementAt(0).Clicked += RestorePurchases;
        }

        Download_Lbl.Text = AIO_AppMaui.Resources.Texts.shop_download;
    }

    private void FilterDBs(string str_filter)
    {
        if (!string.IsNullOrEmpty(str_filter))
        {
            filteredDictionaries = new List<ShopDB>(MVM.Shops.Where(x => x.Name.ToLower().Contains(DbSearch.Text.ToLower())));
        }
        else
        {
            filteredDictionaries = MVM.Shops;
        }

        DBList.ItemsSource = filteredDictionaries;
    }

    private void DBList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        if (e.SelectedItem == null)
            return;

        bool b_done = false;
        if (purchasedDbs != null && purchasedDbs.Contains((e.SelectedItem as ShopDB).ID))
        {
            b_done = true;
        }

        MopupService.Instance.PushAsync(new DownloadPopupPage((e.SelectedItem as ShopDB), MVM, b_done));

        DBList.SelectedItem = null;
    }

    private async void RestorePurchases(object? sender, EventArgs e)
    {
        if (b_restorationRunning)
            return;

        b_restorationRunning = true;

        if (purchasedDbs == null)
        {
            await GetPurchasedItems();
        }

        List<ShopDB> PurchasedDBs = new();
        string str_dbs = Environment.NewLine;
        foreach (ShopDB db in MVM.Shops)
        {
            if (!MVM.databaseModel.databases.DbList.Any(x => x.Folder.ToLower() == db.DLlink.Split('/').Last().Split('.')[0].ToLower()) && purchasedDbs != null && purchasedDbs.Contains(db.ID))
            {
                PurchasedDBs.Add(db);
                str_dbs += db.Name + Environment.NewLine;
            }
        }
        if (PurchasedDBs.Count == 0)
        {
            await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error,
                                                              AIO_AppMaui.Resources.Texts.shop_restore_error,
                                                              AIO_AppMaui.Resources.Texts.alert_ok);

            b_restorationRunning = false;
        }
        else
        {
            if (await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_message,
                                                                AIO_AppMaui.Resources.Texts.shop_restore_dl + str_dbs,
                                                                AIO_AppMaui.Resources.Texts.alert_ok,
                                                                AIO_AppMaui.Resources.Texts.alert_cancel))
            {
                foreach (ShopDB db in PurchasedDBs)
                {
                    MVM.StartDownload(db.DLlink, db.Name);
                }
            }

            b_restorationRunning = false;
        }
    }

    async Task<bool> GetPurchasedItems()
    {
        if (b_getPurchasesRunning)
            return false;

        b_getPurchasesRunning = true;

        IInAppBilling billing = CrossInAppBilling.Current;
        try
        {
            var connected = await billing.ConnectAsync(true);
            if (!connected)
            {
                b_getPurchasesRunning = false;
                return false;
            }

            //check purchases
            var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
            purchasedDbs = new();
            foreach (var purchase in purchases)
            {
                purchasedDbs.Add(purchase.ProductId);
            }

            b_getPurchasesRunning = false;
            return true;
        }
        catch (InAppBillingPurchaseException)
        {
            b_getPurchasesRunning = false;
        }
        catch (Exception)
        {
            b_getPurchasesRunning = false;
        }
        finally
        {
            //Disconnect, it is okay if we never connected
            await billing.DisconnectAsync();
        }

        b_getPurchasesRunning = false;
        return false;
    }

    private void Download_Lbl_Clicked(object sender, EventArgs e)
    {
        MopupService.Instance.PushAsync(new DownloadProgressPopupPage(MVM));
    }

    void ModifySearchBar()
    {
        SearchBarHandler.Mapper.AppendToMapping("LightSearch", (h, v) =>
        {
#if ANDROID
            foreach (var imageView in h.PlatformView.GetChildrenOfType<Android.Widget.ImageView>())
            {
                imageView.SetColorFilter(Colors.Black.ToPlatform());
            }
#endif
        });
    }
}
