using AIO_AppMaui.Resources;
using Mopups.Services;

namespace AIO_App.Helpers
{
    /// <summary>
    /// Base of MainPage and EntryPage: adds the shared toolbar items, the search options, the
    /// history of last used phrases and the search for the clipboard's text.
    /// </summary>
    public class ToolBarPresetsPage : ContentPage
    {
        public ToolBarPresetsPage()
        {
            ToolbarItems.Add(new ToolbarItem
            {
                Text = Texts.menu_settings,
                Order = ToolbarItemOrder.Secondary,
                Command = new Command(() => MopupService.Instance.PushAsync(new SearchPopupPage()))
            });
            ToolbarItems.Add(new ToolbarItem
            {
                Text = Texts.menu_history,
                Order = ToolbarItemOrder.Secondary,
                Command = new Command(OpenHistory)
            });
            ToolbarItems.Add(new ToolbarItem
            {
                Text = Texts.search_clipboard,
                Order = ToolbarItemOrder.Secondary,
                // The search runs on the main page, whose list holds the results.
                Command = new Command(() => ((Application.Current.MainPage as NavigationPage).RootPage as MainPage).ClipboardSearch())
            });
        }

        void OpenHistory()
        {
            if (History.HistoryItems.Count == 0)
            {
                DisplayAlert(Texts.menu_history, Texts.history_empty, Texts.alert_ok);
                return;
            }
            MopupService.Instance.PushAsync(new HistoryPopupPage());
        }
    }
}
