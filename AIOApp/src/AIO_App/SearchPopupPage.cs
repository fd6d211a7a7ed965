using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Mopups.Pages;
using Mopups.Services;

namespace AIO_App;

/// <summary>
/// The search options (phrase, AND, OR) of SearchPopupModel. Picking one sets the model's
/// selected option, which applies it and searches again; then the popup closes.
/// </summary>
public class SearchPopupPage : PopupPage
{
    public SearchPopupPage()
    {
        SearchPopupModel model = new SearchPopupModel();
        BindingContext = model;
        BackgroundColor = Color.FromArgb("#80000000");

        ListView list = new ListView
        {
            ItemsSource = SearchPopupModel.SearchOptionsListItems,
            ItemTemplate = new DataTemplate(() =>
            {
                TextCell cell = new TextCell { TextColor = model.TextColor };
                cell.SetBinding(TextCell.TextProperty, ".");
                return cell;
            })
        };
        list.SetBinding(ListView.SelectedItemProperty, nameof(SearchPopupModel.Str_selectedSearchOption), BindingMode.TwoWay);
        list.ItemTapped += (sender, e) => MopupService.Instance.PopAsync();

        Content = PopupBox.Create(Texts.menu_settings, list, model.BackgroundColor, model.TextColor);
    }
}
