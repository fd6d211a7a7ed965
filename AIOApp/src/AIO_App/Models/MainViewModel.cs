/*
 * Main view model shared by the app's pages. The constructor makes sure a license key pair exists,
 * creates the DatabaseModel, picks theme colors and loads the shop list from an XML stream.
 * Searches run through StartSearch into SearchResults, and selecting a result builds one HTML page
 * from it and the results after it, shown on an EntryPage. Downloads are queued in downloads, and
 * only the first two queued links are downloaded at once. When one finishes, its zip is imported,
 * the queue advances, and the database connections and availability flag are refreshed.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Jaldevia.LicenseCryptLib;
using AIO_App.Helpers;
using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.Controls;
using Mopups.Pages;
using Mopups.Services;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Maui;
using Application = Microsoft.Maui.Controls.Application;

namespace AIO_App.Models
{
    public class MainViewModel : BaseViewModel
    {
        public MainViewModel(Page registerPopupPage = null)
		{
			//License activations
			LicenseCryptOperations lck = new LicenseCryptOperations();
			// A new pair is generated when either stored key is empty, and also when importing the
			// stored key throws, so an unreadable stored value does not stop startup.
			if (string.IsNullOrEmpty(Settings.str_PrivKey) || string.IsNullOrEmpty(Settings.str_PubKey))
			{
				string priv, pub;
				lck.GenerateKeys(out priv, out pub);
				Settings.str_PubKey = priv;
				Settings.str_PrivKey = pub;
			}
			else
			{
				try
				{
					lck.ImportParameters(Settings.str_PrivKey);
				}
				catch
				{
					string priv, pub;
					lck.GenerateKeys(out priv, out pub);
					Settings.str_PubKey = priv;
					Settings.str_PrivKey = pub;
				}
			}

			// DatabaseModel receives this instance, and both collections exist before any search
			// or download touches them.
			databaseModel = new DatabaseModel(this);
            downloads = [];
            SearchResults = [];

			// Only iOS in dark mode gets the dark palette; every other platform and theme uses
			// black text on white.
			if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				if (Application.Current.RequestedTheme == AppTheme.Dark)
				{
					TextColor = Colors.DarkGray;
					BackgroundColor = Colors.Black;
					ListColor = Microsoft.Maui.Graphics.Color.FromArgb("1C1C1E");
				}
				else
				{
					TextColor = Colors.Black;
					BackgroundColor = Colors.White;
					ListColor = Colors.White;
				}
			}
			else
			{
				TextColor = Colors.Black;
				BackgroundColor = Colors.White;
				ListColor = Colors.White;
			}

			if (registerPopupPage != null)
			{
				// The as cast yields null when the page is not a PopupPage, so rPP can stay null
				// even when a page was passed.
				rPP = registerPopupPage as PopupPage;
            }
            
            // The shop list is XML-deserialized into ShopDBs from the platform-provided stream;
            // the using declaration disposes the stream when the constructor ends.
            using var shopStream = DependencyService.Get<IShopStream>().Get();
			XmlSerializer serializer = new XmlSerializer(typeof(ShopDBs));
			ShopDBs dbs = (ShopDBs)serializer.Deserialize(shopStream);
			// A German UI culture shows the DE shops; any other language falls back to the EN
			// ones, and both are sorted by Name.
			if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "de")
			{
				Shops = new(dbs.shopDBs.Where(x => x.Lang == "DE").OrderBy(y => y.Name));
			}
			else
			{
				Shops = new(dbs.shopDBs.Where(x => x.Lang == "EN").OrderBy(y => y.Name));
			}
			// The colors are copied onto each shop so the list items pick up the palette chosen
			// above.
			foreach (ShopDB shop in Shops)
			{
				shop.BackColor = ListColor; 
				shop.TxtColor = TextColor;
			}
		}

		private List<ShopDB> shops;
		public List<ShopDB> Shops
		{
			get => shops;
			set
			{
				SetProperty(ref shops, value);
			}
		}
		private Microsoft.Maui.Graphics.Color listColor;
		public Microsoft.Maui.Graphics.Color ListColor
		{
			get => listColor;
			set
			{
				SetProperty(ref listColor, value);
			}
		}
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
		private bool isBusy;
		public bool IsBusy
		{
			get => isBusy;
			set
			{
				SetProperty(ref isBusy, value);
			}
		}
		private PopupPage rPP;
		//NavigationPage that is used to navigate between pages.
		private NavigationPage thisNavPage;
		public NavigationPage ThisNavPage
		{
			get => thisNavPage;
			set => thisNavPage = value;
		}
		//Downloader
		public IDownloadDB downloader;

		public DatabaseModel databaseModel;

        private SearchResult searchResult_selectedItem;
		/// <summary>
		/// Setting the item that is already selected does nothing. A null value is stored, which
		/// clears the selection, but opens nothing. Any other value runs EntrySelectedCommand and
		/// so OpenOrUpdateEntryPage.
		/// </summary>
		public SearchResult SearchResult_selectedItem
		{
			get => searchResult_selectedItem;
			set
			{
				if (value == searchResult_selectedItem)
					return;
				else
				{
					SetProperty(ref searchResult_selectedItem, value);
					if (searchResult_selectedItem == null) return;
                    EntrySelectedCommand.Execute(searchResult_selectedItem);
                }
			}
		}

		private Command entrySelected;
		public Command EntrySelectedCommand
		{
			// The command is created on first access and reused afterwards.
			get =>
				entrySelected ?? (entrySelected = new Command<SearchResult>((item) =>
				{
					OpenOrUpdateEntryPage(item);
				}));
		}

		/// <summary>
		/// Builds a list of HTML fragments and hands it to an EntryPage. The list holds a head with
		/// the database style sheets, then the entries of up to one page of results starting at the
		/// selected one, then the closing tags.
		/// </summary>
		public void OpenOrUpdateEntryPage(SearchResult searchResult_currentSelectedItem)
		{
			// A page holds 15 results on phones and 30 on other devices.
			int int_EntriesPerPage;
			if (DeviceInfo.Idiom == DeviceIdiom.Phone)
				int_EntriesPerPage = 15;
			else
				int_EntriesPerPage = 30;

			// An item that is not in searchResults gives -1, and the method then returns without
			// showing anything.
			int intIndex = searchResults.IndexOf(searchResult_currentSelectedItem);
			List<string> Res = new List<string>();
			string html = string.Empty;
			html += @"<!DOCTYPE html><html><head>";
			html += databaseModel.GetStyleSheets();
			html += @"</head><header><meta name='viewport' content='width=device-width, initial-scale=1.0, maximum-scale=1.0, minimum-scale=1.0, user-scalable=no'><style>img{max-width:100%}</style></header><body>";
			Res.Add(html);
			if (intIndex == -1)
			{
				for (int i = 0; i < 10; i++)
				{
                    Console.WriteLine("No Results in List");
                }
				return;
			}
			else
			{
				// Example on a phone with 40 results: selecting index 5 gives 5+15=20<40, so
				// results 5 to 19 are shown. Selecting index 35 gives 50, so the loop stops at the
				// end and shows results 35 to 39.
				if (intIndex + int_EntriesPerPage < searchResults.Count)
				{
					for (int i = intIndex; i < intIndex + int_EntriesPerPage; i++)
					{
						Res.AddRange(databaseModel.GetEntries(searchResults[i]));
					}
				}
				else
				{
					for (int i = intIndex; i < searchResults.Count; i++)
					{
						Res.AddRange(databaseModel.GetEntries(searchResults[i]));
					}
				}
			}
			Res.Add("</body></html>");
			// On phones the entry is a separate page. If the top of the navigation stack is
			// already an EntryPage it is updated in place; otherwise a new one is pushed. Other
			// devices update the entry pane embedded in MainPage, which is reached through
			// ThisNavPage.
			if (DeviceInfo.Idiom == DeviceIdiom.Phone)
			{
				Page page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
				if (page.GetType() == typeof(EntryPage)) //We are already in EntryPage!!!
				{
					(page as EntryPage).UpdateEntry(Res);
				}
				else
				{
					Application.Current.MainPage.Navigation.PushAsync(new EntryPage(Res));  //wihtout animation=false there appears an ugly button...
				}
			}
			else
			{
					(ThisNavPage.RootPage as MainPage).GetEntryPage().UpdateEntry(Res);
			}
		}


		private Command<string> searchTextChanged;

		/// <summary>
		/// Every text change starts a search; the command is created once and reused.
		/// </summary>
		public Command SearchTextChangedCommand
		{
			get
			{
				return
					searchTextChanged ?? (searchTextChanged = new Command<string>(async (text) =>
					{
						await StartSearch(text);
					}));
			}
		}

		 

		/// <summary>
		/// Runs the search with the current AND/OR settings and replaces SearchResults. Afterwards
		/// it can scroll to an item, either the given scrollToItem or the DatabaseModel's pending
		/// destination item.
		/// </summary>
		public async Task StartSearch(string str_Search, bool b_CheckStart = false, SearchResult scrollToItem = null)
		{
			// Nothing is searched for empty text, before loading has finished, for text starting
			// with '∑', or when no database connection is open.
			if (string.IsNullOrEmpty(str_Search) || !Settings.Current.b_FinishedLoading || str_Search.StartsWith('∑')) return;
			if (databaseModel.SQLiteConnections.Count == 0)
				return;

			// Needs thisNavPage to be set and a ListView named lv1 on its root page. The list's
			// selection is cleared before the results are replaced.
			ListView lv1 = thisNavPage.RootPage.FindByName<ListView>("lv1");

            lv1.SelectedItem = null;

            SearchResults = new(await databaseModel.Search(str_Search, Settings.Current.b_SearchAnd, Settings.Current.b_SearchOr));

            // scrollToItem takes priority over the stored destination. It is matched by database
            // name and result text because the new results are new objects.
            if (scrollToItem != null && SearchResults.Count > 0)
            {
                // Scrolling and selecting run on the main thread because they change the ListView
                // and can open an entry.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // A target that is not among the new results (its dictionary is off) is skipped.
                    var item = SearchResults.Where(x => x.str_DBName == scrollToItem.str_DBName && x.str_Result == scrollToItem.str_Result).FirstOrDefault();
                    if (item != null)
                    {
                        lv1.ScrollTo(item, ScrollToPosition.Start, false);
                        // Selecting the item opens its entry through the SearchResult_selectedItem
                        // setter.
                        SearchResult_selectedItem = item;
                    }

                    // The pending destination is cleared on this path too, so a later search does
                    // not reuse it.
                    databaseModel.SearchResult_ScrollToDestinationItem = null;
                });
            }
			else if (databaseModel.SearchResult_ScrollToDestinationItem != null && SearchResults.Count > 0)
			{
				// Here the stored destination object itself is scrolled to. Only on tablets is it
				// also selected, which shows the entry, and recorded in History.
				MainThread.BeginInvokeOnMainThread(() =>
				{
					lv1.ScrollTo(databaseModel.SearchResult_ScrollToDestinationItem, ScrollToPosition.Start, false);
					if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
					{
						SearchResult_selectedItem = databaseModel.SearchResult_ScrollToDestinationItem;
						//Add Result to History
						History.AddToHistory(new HistoryItem(databaseModel.SearchResult_ScrollToDestinationItem, str_Search, true, false));
					}
					databaseModel.SearchResult_ScrollToDestinationItem = null;
				});
			}
		}

		private ObservableCollection<uKey> listItems;
		public ObservableCollection<uKey> ListItems
		{
			get { return listItems; }
			set
			{
				SetProperty(ref listItems, value);
			}
		}
		private ObservableCollection<uKey> displayedListItems;
		public ObservableCollection<uKey> DisplayedListItems
		{
			get { return displayedListItems; }
			set
			{
				SetProperty(ref displayedListItems, value);
			}
		}

		private ObservableCollection<SearchResult> searchResults;
		public ObservableCollection<SearchResult> SearchResults
		{
			get { return searchResults; }
			set
			{
				SetProperty(ref searchResults, value);
			}
		}

		/// <summary>
		/// Resets the visible state: the results, the history and, on tablets, the embedded entry
		/// view, whose errors are ignored. Then the availability flag is recomputed.
		/// </summary>
		public void ClearData()
		{

			SearchResults.Clear();

			History.ClearHistory();


            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                try
                {
                    (ThisNavPage.RootPage as MainPage).GetEntryPage().UpdateEntry(null);
                }
                catch { }
            }

			CheckDBAvailability();
		}

		/// <summary>
		/// Sets the global flag to whether at least one database connection exists.
		/// </summary>
		public void CheckDBAvailability()
		{
			if (databaseModel.SQLiteConnections.Count > 0)
			{
				Settings.Current.b_DatabasesActiveOrExisting = true;
			}
			else
			{
				Settings.Current.b_DatabasesActiveOrExisting = false;
			}
		}

        #region Downloads

        /// <summary>
        /// Queue of downloads keyed by link. The first two entries are the ones being downloaded,
        /// and later ones wait.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, IDownloadDB>> downloads;



        /// <summary>
        /// Start a Download
        /// </summary>
        public void StartDownload(string str_Link, string str_Dbname)
        {
            try
            {
                // Each download gets its own downloader instance. It starts right away only while
                // fewer than two downloads are queued; otherwise OnFileDownloadedAsync starts it
                // later.
                IDownloadDB downloader = DependencyService.Get<IDownloadDB>(DependencyFetchTarget.NewInstance);

                downloader.OnFileDownloaded += OnFileDownloadedAsync;
                if (downloads.Count < 2)
                {
                    downloader.DownloadFile(str_Link );
                }
                downloader.str_name = str_Dbname;
                downloads.Add(new KeyValuePair<string, IDownloadDB>(str_Link, downloader));

            }
            catch (Exception ex)
            {
                // Any failure while setting up the download shows an error and closes the topmost
                // popup if one is open.
                Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_dlstart, AIO_AppMaui.Resources.Texts.alert_ok);
                if (MopupService.Instance.PopupStack.Count > 0) MopupService.Instance.PopAsync();
            }
        }

        /// <summary>
        /// Determines if there is already file downloading
        /// </summary>
        public bool IsFileDownloading(string str_Link)
        {
            // Matches by substring, so a link that is contained in a queued link also counts as
            // downloading.
            return downloads.Any(x => x.Key.Contains(str_Link));
        }

        /// <summary>
        /// Handles the end of a download. On success it imports the zip and, if this was the only
        /// queued download, closes the popup and returns to the database selection page. Otherwise
        /// it resets the download popup and deletes the file. Finally it removes the link from the
        /// queue and starts the waiting downloads.
        /// </summary>
        private async void OnFileDownloadedAsync(object? sender, DownloadEventArgs e)
        {
            string str_FileName = e.Path.Split('/').Last();
            // Files are matched to queue entries by the last path segment, so a link ending in
            // /dict.zip matches a file saved as .../dict.zip. Unknown files are ignored, which
            // also ensures that the First() calls below find an entry.
            if (!downloads.Any(x => x.Key.Split('/').Last() == str_FileName)) return;

            if (e.FileSaved)
            {
                Importer importer = new Importer(this);
                bool b_imported = await importer.ImportZip(e.Path, str_FileName, true, false);
                // Navigation happens only when this was the only queued download; while others are
                // queued, the current page stays.
                if (b_imported && downloads.Count == 1)
                {

                    if (MopupService.Instance.PopupStack.Count > 0)
                    {
                        await MopupService.Instance.PopAsync(false);
                    }
                    
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Pops pages until a database selection page is on top, which is then
                        // refreshed and ends the loop. On each other page, the database whose
                        // folder equals the file name without its last extension is activated
                        // before popping.
                        while (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                        {

                            if (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1] is DatabaseSelectionPage)
                            {
                                (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1] as DatabaseSelectionPage).RefreshItemsSource(false); //We go back to the DatabaseSelectionPage
                                return;
                            }
                            else if (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1] is TabletDatabaseSelectionPage)
                            {
                                (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1] as TabletDatabaseSelectionPage).RefreshItemsSource(false, true, false); //We go back to the DatabaseSelectionPage
                                return;
                            }
                            else
                            {
                                foreach (Database db in databaseModel.databases.DbList)
                                {
                                    if (db.Folder == str_FileName.Substring(0, str_FileName.LastIndexOf('.')))
                                    {
                                        db.Active = true;
                                    }
                                }
                                Application.Current.MainPage.Navigation.PopAsync(); //We go back to the Page we came from (here probably DatabaseSelectionPage)
                            }
                        }
                    });
                }
                else
                {
                    // Reached when the import failed or other downloads are still queued. The
                    // download popup's switch is reset, with the error ignored if the top popup is
                    // not a DownloadPopupPage, and the saved file is deleted.
                    try
                    {
                        (MopupService.Instance.PopupStack[MopupService.Instance.PopupStack.Count - 1] as DownloadPopupPage).SwitchDL(false);
                    }
                    catch { }
                    if (File.Exists(e.Path))
                    {
                        File.Delete(e.Path);
                    } //needed only for the event, when not enough space is left...
                }
                downloads.Remove(downloads.Where(x => x.Key.Split('/').Last() == str_FileName).First());
                // Removing the finished entry shifts the queue, so the first two entries are
                // checked and started if idle.
                if (downloads.Count > 0)
                {
                    if (!downloads[0].Value.b_downloading)
                    {
                        downloads[0].Value.DownloadFile(downloads[0].Key);
                    }
                }
                if (downloads.Count > 1)
                {
                    if (!downloads[1].Value.b_downloading)
                    {
                        downloads[1].Value.DownloadFile(downloads[1].Key);
                    }
                }

                // Connections are reopened so that imported databases can be searched, and the
                // availability flag follows.
                databaseModel.OpenConnections();
                CheckDBAvailability();
            }
            else
            {
                // A failed download is dropped from the queue without starting the waiting ones,
                // and the user is alerted.
                downloads.Remove(downloads.Where(x => x.Key.Split('/').Last() == str_FileName).First());
                try 
                {
                    (MopupService.Instance.PopupStack[MopupService.Instance.PopupStack.Count - 1] as DownloadPopupPage).SwitchDL(false);
                } catch (Exception ex) { }
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_dl, AIO_AppMaui.Resources.Texts.alert_ok);
            }
        }
        #endregion
    }
}
