using AIO_AppMaui.Resources;
using static Microsoft.Maui.ApplicationModel.Permissions;
using static Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.ListView;
using Microsoft.Maui.Controls.Xaml;
using static AIO_App.Helpers.History;
using AIO_App.Helpers;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Handlers;
#if ANDROID
using Android.Widget;
#endif
using static AIO_App.Helpers.ThumbNailHelper;
using Microsoft.Maui.Devices;
using AIO_App.Models;
using Microsoft.Maui.Graphics.Text;
#if ANDROID
using static Android.Icu.Text.CaseMap;
using Android.Content;
#endif

namespace AIO_App
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ToolBarPresetsPage
    {
        double width = 0, height = 0;

        ContentPage entryPage = null;
        MainViewModel MVM;

        public MainPage(MainViewModel mvm)
        {
            InitializeComponent();

            ModifySearchBar();
            MVM = mvm;

            MVM.CheckDBAvailability();

            // Width and Height are not laid out yet here, so these start as the unset size and the
            // first OnSizeAllocated always differs and runs UpdateLayout.
            width = Width;
            height = Height;

            SearchErrorStack.BackgroundColor = MVM.BackgroundColor;

            lv1.BackgroundColor = MVM.ListColor;

            BindingContext = MVM;
            sb1.BindingContext = MVM;

            SearchErrorLabel.Text = Texts.error_noActiveDB;

            BottomBar.BackgroundColor = Color.FromArgb(colors.ToolBarColor);


            sb1.Placeholder = Texts.search_placeholder;

            var languageTap = new TapGestureRecognizer();
            languageTap.Tapped += LanguageSelectionTapped;

            var databaseTap = new TapGestureRecognizer();
            databaseTap.Tapped += DatabaseSelectionTapped;


            // The gear image opens database selection and the other image opens language
            // selection.
            DatabaseSelectionImage.GestureRecognizers.Add(databaseTap);
            LanguageSelectionImage.GestureRecognizers.Add(languageTap);



            bool isTablet = DeviceInfo.Idiom == DeviceIdiom.Tablet;
            // Language selection is only reachable from this page on phones.
            LanguageSelectionImage.IsVisible = !isTablet;


            if (!isTablet) //Phone
            {
                col1.Width = new GridLength(100, GridUnitType.Star);
                // A zero-width second column hides the details area entirely on phones.
                col2.Width = new GridLength(0);
            }
            else //Tablet
            {
                // On tablets the entry page is never pushed; its Content is moved into column 1 so
                // details appear beside the results.
                entryPage = new EntryPage(null);
                var entryContainer = new ContentView { Content = entryPage.Content, };

                col1.Width = new GridLength(25, GridUnitType.Star);
                col2.Width = new GridLength(75, GridUnitType.Star);

                grid1.Add(entryContainer, 1, 0);
                // Spanning both rows lets the details pane run alongside the bottom bar, which
                // stays in column 0.
                Grid.SetRowSpan(entryContainer, 2);

            }


            // With no databases, the user is alerted and sent to import one once the alert is
            // dismissed.
            if (MVM.databaseModel.databases.DbList.Count == 0)
            {
                Device.InvokeOnMainThreadAsync(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(Texts.alert_message, Texts.error_noDbInApp, Texts.alert_ok);
                    Navigation.PushAsync(new ImportTabbedPage(MVM));
                });
            }



        }
        /// <summary>
        /// Returns null on phones, where no entry page is created.
        /// </summary>
        public EntryPage GetEntryPage()
        {
            return entryPage as EntryPage;
        }
        private void Lv1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Every tapped result is saved to history along with the search text that produced it.
            History.AddToHistory(new HistoryItem(e.Item as SearchResult, sb1.Text, true, false, null));
        }
        private void LanguageSelectionTapped(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PushAsync(new LanguageSelectionPage(Application.Current.BindingContext as MainViewModel));
        }
        private void DatabaseSelectionTapped(object sender, EventArgs e)
        {
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                Application.Current.MainPage.Navigation.PushAsync(new TabletDatabaseSelectionPage(Application.Current.BindingContext as MainViewModel));
            else
                Application.Current.MainPage.Navigation.PushAsync(new DatabaseSelectionPage(Application.Current.BindingContext as MainViewModel));

        }

        /// <summary>
        /// Does nothing when the clipboard holds no text.
        /// </summary>
        public async void ClipboardSearch()
        {
            if (Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.HasText)
            {
                MainViewModel mvm = BindingContext as MainViewModel;
                string text = await Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.GetTextAsync();
                await mvm.StartSearch(text);
            }
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            //We know that they are not the same, so something changed
            if (this.width != width || this.height != height)
            {
                this.width = width;
                this.height = height;
                UpdateLayout();
            }
        }
        private void UpdateLayout()
        {
            // Only tablets change the split: 25/75 in landscape, 34/66 in portrait, since the
            // portrait screen is narrower.
            if (width > height) //Landscape
            {
                if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                {
                    col1.Width = new GridLength(25, GridUnitType.Star);
                    col2.Width = new GridLength(75, GridUnitType.Star);
                }
            }
            else //Portrait
            {
                if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                {
                    col1.Width = new GridLength(34, GridUnitType.Star);
                    col2.Width = new GridLength(66, GridUnitType.Star);
                }

            }

        }
        private void ModifySearchBar()
        {
            // The mapping is appended to the global SearchBarHandler mapper, so it tints every
            // search bar in the app, and each new MainPage appends it again.
            SearchBarHandler.Mapper.AppendToMapping("LightSearch", (h, v) =>
            {
                // Tints every ImageView inside the native search view black, which covers the
                // search and clear icons.
#if ANDROID
                var imageViews = ((Android.Views.ViewGroup)h.PlatformView).GetChildrenOfType<ImageView>();

                foreach (var imageView in imageViews)
                {
                    imageView.SetColorFilter(Microsoft.Maui.Graphics.Colors.Black.ToPlatform());
                }
#endif
            });
        }
    }
}
