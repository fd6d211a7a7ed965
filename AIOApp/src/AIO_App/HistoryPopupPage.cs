using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Mopups.Pages;
using Mopups.Services;

namespace AIO_App;

/// <summary>
/// The last used phrases (History), newest first. Picking one closes the popup and opens that
/// entry again.
/// </summary>
public class HistoryPopupPage : PopupPage
{
    public HistoryPopupPage()
    {
        BackgroundColor = Color.FromArgb("#80000000");

        ListView list = new ListView
        {
            ItemsSource = History.HistoryItems,
            ItemTemplate = new DataTemplate(() =>
            {
                TextCell cell = new TextCell { TextColor = Colors.Black };
                cell.SetBinding(TextCell.TextProperty, "Result.str_DisplayedResult");
                return cell;
            })
        };
        list.ItemTapped += async (sender, e) =>
        {
            await MopupService.Instance.PopAsync();
            Open(e.Item as HistoryItem);
        };

        Content = PopupBox.Create(Texts.menu_history, list, Colors.White, Colors.Black);
    }

    static async void Open(HistoryItem item)
    {
        MainViewModel mvm = Application.Current.BindingContext as MainViewModel;

        if (item.b_SearchResult)
        {
            // The phrase is searched again and the hit is selected, which opens its entry.
            await mvm.StartSearch(item.SearchText, false, item.Result);
            return;
        }

        // A followed link is looked up again as EntryPage does: in its book first, then in all
        // dictionaries, and shown like a selected result.
        List<string> result = new List<string> { "<!DOCTYPE html><html><head>" + mvm.databaseModel.GetStyleSheets() + "</head><header><meta name='viewport' content='width=device-width, initial-scale=1.0, maximum-scale=1.0, minimum-scale=1.0, user-scalable=no'><style>img{max-width:100%}</style></header><body>" };
        if (!string.IsNullOrEmpty(item.LinkItem.Book))
            result.AddRange(mvm.databaseModel.GetLinkedEntryFromDB(item.LinkItem.Url, item.LinkItem.Book));
        if (result.Count <= 2)
            result.AddRange(mvm.databaseModel.GetLinkedEntry(item.LinkItem.Url));

        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
        {
            if (Application.Current.MainPage.Navigation.NavigationStack.Last() is EntryPage entryPage)
                entryPage.UpdateEntry(result);
            else
                await Application.Current.MainPage.Navigation.PushAsync(new EntryPage(result));
        }
        else
        {
            (mvm.ThisNavPage.RootPage as MainPage).GetEntryPage().UpdateEntry(result);
        }
    }
}
