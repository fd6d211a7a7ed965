using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Mopups.Pages;

namespace AIO_App;

/// <summary>
/// Lists the shop downloads: the running ones with their progress, then the waiting ones.
/// </summary>
public class DownloadProgressPopupPage : PopupPage
{
    public DownloadProgressPopupPage(MainViewModel mvm)
    {
        BackgroundColor = Color.FromArgb("#80000000");

        StackLayout stack = new StackLayout { BackgroundColor = mvm.BackgroundColor, Padding = new Thickness(10) };
        Label NewLabel(string text, bool bold = false) => new Label { Text = text, TextColor = mvm.TextColor, FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None };

        var active = mvm.downloads.Where(x => x.Value.b_downloading).ToList();
        var waiting = mvm.downloads.Where(x => !x.Value.b_downloading).ToList();

        stack.Add(NewLabel(Texts.dl_ActiveDL, true));
        foreach (var download in active)
        {
            Label progress = NewLabel("");
            progress.BindingContext = download.Value;
            progress.SetBinding(Label.TextProperty, new Binding(nameof(IDownloadDB.i_progress), converter: new DownloadProgressConverter()));
            stack.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10, Children = { NewLabel(download.Value.str_name), progress } });
        }
        if (active.Count == 0)
            stack.Add(NewLabel(Texts.dl_nothingActive));

        stack.Add(NewLabel(Texts.dl_waiting, true));
        foreach (var download in waiting)
            stack.Add(NewLabel(download.Value.str_name));
        if (waiting.Count == 0)
            stack.Add(NewLabel(Texts.dl_nothingActive));

        Content = new StackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(50),
            Children = { stack }
        };
    }
}
