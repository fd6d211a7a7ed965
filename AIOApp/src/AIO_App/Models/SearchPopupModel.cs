/*
 * View model for the search-option popup. It offers three modes, phrase, AND and OR, labelled with
 * localized texts, and maps them onto the global b_SearchAnd and b_SearchOr flags. Choosing a mode
 * through Str_selectedSearchOption runs OptionSelectedCommand, which updates the flags, reruns the
 * search in the main page's search bar and clears the history. The colors follow the same theme
 * rule as the main view model.
 */
using AIO_App.Helpers;

namespace AIO_App.Models
{
    class SearchPopupModel : BaseViewModel
    {
        private Microsoft.Maui.Graphics.Color textColor;
        public Microsoft.Maui.Graphics.Color TextColor
        {
            get => textColor;
            set
            {
                SetProperty(ref textColor, value);
            }
        }
        private Microsoft.Maui.Graphics.Color backgroundColor;
        public Microsoft.Maui.Graphics.Color BackgroundColor
        {
            get => backgroundColor;
            set
            {
                SetProperty(ref backgroundColor, value);
            }
        }

        public SearchPopupModel()
        {
            // The initial option mirrors the flags: OR set gives index 2, AND set gives 1, and
            // neither gives 0. Assigning it runs ChangeSearchOption, which returns early because
            // the flags already match, so no search starts. The search bar lookup still happens
            // first.
            if (Settings.Current.b_SearchOr == false)
            {
                if (Settings.Current.b_SearchAnd == false)
                {
                    Str_selectedSearchOption = SearchOptionsListItems[0];
                }
                else
                {
                    Str_selectedSearchOption = SearchOptionsListItems[1];
                }
            }
            else
            {
                Str_selectedSearchOption = SearchOptionsListItems[2];
            }


            // Only iOS in dark mode gets dark colors; every other case uses black text on white.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                if (Application.Current.RequestedTheme == AppTheme.Dark)
                {
                    TextColor = Colors.DarkGray;
                    BackgroundColor = Colors.Black;
                }
                else
                {
                    TextColor = Colors.Black;
                    BackgroundColor = Colors.White;
                }
            }
            else
            {
                TextColor = Colors.Black;
                BackgroundColor = Colors.White;
            }
        }

        private string str_SelectedSearchOption;
        /// <summary>
        /// The same value is ignored, and null is stored without running the command.
        /// </summary>
        public string Str_selectedSearchOption
        {
            get => str_SelectedSearchOption;
            set
            {
                if (value == str_SelectedSearchOption)
                    return;
                else
                {
                    SetProperty(ref str_SelectedSearchOption, value);
                    if (str_SelectedSearchOption == null) return;
                    OptionSelectedCommand.Execute(Str_selectedSearchOption);
                }
            }
        }

        private Command optionSelected;
        public Command OptionSelectedCommand
        {
            // The command is created on first access and reused afterwards.
            get =>
                optionSelected ?? (optionSelected = new Command<string>((item) =>
                {
                    ChangeSearchOption(item);
                }));
        }

        /// <summary>
        /// Index 0 is phrase, 1 is AND and 2 is OR. The constructor and ChangeSearchOption rely on
        /// this order and compare options by their text.
        /// </summary>
        public static string[] SearchOptionsListItems = {AIO_AppMaui.Resources.Texts.settings_phrase, AIO_AppMaui.Resources.Texts.settings_and, AIO_AppMaui.Resources.Texts.settings_or};

        /// <summary>
        /// Change Search Option
        /// </summary>
        public void ChangeSearchOption(string str_Option)
        {
            // Expects the main page to be a NavigationPage whose root page holds a SearchBar named
            // sb1.
            SearchBar search = (Application.Current.MainPage as NavigationPage).RootPage.FindByName("sb1") as SearchBar;
            // Each branch returns if its mode is already active. Otherwise it sets both flags,
            // re-executes the search bar's command with its current text and clears the history.
            // Any text other than options 0 and 1 selects OR.
            if (str_Option == SearchOptionsListItems[0])
            {
                if (Settings.Current.b_SearchAnd == false && Settings.Current.b_SearchOr == false) return;
                Settings.Current.b_SearchAnd = false;
                Settings.Current.b_SearchOr = false;
                //Start Search
                search.SearchCommand.Execute(search.Text);
                //Clear Historylist
                History.ClearHistory();
            }
            else if (str_Option == SearchOptionsListItems[1])
            {
                if (Settings.Current.b_SearchAnd == true) return;
                Settings.Current.b_SearchAnd = true;
                Settings.Current.b_SearchOr = false;
                //Start Search
                search.SearchCommand.Execute(search.Text);
                //Clear Historylist
                History.ClearHistory();
            }
            else
            {
                if (Settings.Current.b_SearchOr == true) return;
                Settings.Current.b_SearchAnd = false;
                Settings.Current.b_SearchOr = true;
                //Start Search
                search.SearchCommand.Execute(search.Text);
                //Clear Historylist
                History.ClearHistory();
            }
        }
    }
}
