using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Mopups.Pages;
using Mopups.Services;

namespace AIO_App;

/// <summary>
/// Picks the source (isSource) or target language of a new dictionary: tapping a flag sets it
/// on the LanguageViewModel and closes the popup.
/// </summary>
public class LanguageSelectionPopupPage : PopupPage
{
    public LanguageSelectionPopupPage(LanguageViewModel lvm, bool isSource)
    {
        BackgroundColor = Color.FromArgb("#80000000");

        ListView list = new ListView
        {
            ItemsSource = lvm.LanguageList,
            ItemTemplate = new DataTemplate(() =>
            {
                ImageCell cell = new ImageCell { TextColor = Colors.Black };
                cell.SetBinding(ImageCell.ImageSourceProperty, nameof(Language.s_path));
                cell.SetBinding(TextCell.TextProperty, nameof(Language.s_lang));
                return cell;
            })
        };
        list.ItemTapped += (sender, e) =>
        {
            if (isSource)
                lvm.s_selectedSrcLang = (e.Item as Language).s_path;
            else
                lvm.s_selectedTarLang = (e.Item as Language).s_path;
            MopupService.Instance.PopAsync();
        };

        Content = PopupBox.Create(isSource ? Texts.import_srcLang : Texts.import_tarLang, list, Colors.White, Colors.Black);
    }
}
