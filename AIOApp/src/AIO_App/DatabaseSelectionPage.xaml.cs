/*
 * Shows the stored databases in a list where the user switches each one active or inactive,
 * working on items produced by Clone in tempDbList rather than on MVM's list. The constructor
 * reads the language filter settings, labels the controls and fills the list through
 * RefreshItemsSource. Enable All, Disable All and the row toggles change only those items. Apply
 * writes their Active states back to MVM's list, saves the settings, rebuilds connections, clears
 * loaded data and leaves the page. Each row also gets context actions for impressum, alteration
 * and deletion.
 */
using System.Collections.ObjectModel;
using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;
using Mopups.Services;

namespace AIO_App;

/// <summary>
/// Databases are activated/deactivated. Basically a list view with toggle
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DatabaseSelectionPage
{
    /// <summary>
    /// Shared view model; its databaseModel holds the stored database list that Apply writes back
    /// to.
    /// </summary>
    MainViewModel MVM;

    /// <summary>
    /// Items shown in the list; edits stay here until Apply.
    /// </summary>
    ObservableCollection<Helpers.Database> tempDbList;

    String str_srcFilter = "";
    String str_tarFilter = "";
    /// <summary>
    /// Read once in the constructor, so a change to the setting while the page is open has no
    /// effect here.
    /// </summary>
    Boolean b_langFilter;

    /// <summary>
    /// Creates instance of database selection page
    /// </summary>
    /// <param name="mvm">Main view model</param>
    public DatabaseSelectionPage(MainViewModel mvm)
    {
        MVM = mvm;
        b_langFilter = Settings.Current.b_LanguageFilter;

        InitializeComponent();

        mainStack.BackgroundColor = MVM.BackgroundColor;
        DatabaseListView.BackgroundColor = MVM.ListColor;
        BindingContext = MVM;

        AddDBBtn.Text = Texts.dbselection_add;
        EnableAllBtn.Text = Texts.dbselection_enable;
        DisableAllBtn.Text = Texts.dbselection_disable;
        ApplyBtn.Text = Texts.dbselection_apply;
        TitleLbl.Text = Texts.dbselection_title;

        ToolbarItems.Add(new ToolbarItem { Text = Texts.menu_help, Priority = 0, Order = ToolbarItemOrder.Primary });
        ToolbarItems.ElementAt(0).Clicked += OpenHelp;

        // The filter bar appears only when a filter is set; the filter strings are used directly
        // as image sources, and an empty side shows rectangle.png instead.
        if (String.IsNullOrEmpty(Settings.Current.str_SrcLangFilter) && String.IsNullOrEmpty(Settings.Current.str_TarLangFilter))
        {
            FilterStack.IsVisible = false;
        }
        else
        {
            if (!String.IsNullOrEmpty(Settings.Current.str_SrcLangFilter))
            {
                SrcImg.Source = Settings.Current.str_SrcLangFilter;
            }
            else
            {
                SrcImg.Source = "rectangle.png";
            }

            if (!String.IsNullOrEmpty(Settings.Current.str_TarLangFilter))
            {
                TarImg.Source = Settings.Current.str_TarLangFilter;
            }
            else
            {
                TarImg.Source = "rectangle.png";
            }
        }

        tempDbList = new ObservableCollection<Helpers.Database>(MVM.databaseModel.databases.DbList);
                
        // With true, the filter strings are taken from Settings; later refreshes, such as after a
        // delete, reuse the stored values.
        RefreshItemsSource(true);
    }

    /// <summary>
    /// Opens help site
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void OpenHelp(object sender, EventArgs e)
    {
        // Opens the URL returned by the IHelpUrl service with the system launcher.
        var service = DependencyService.Get<IHelpUrl>();
        Launcher.OpenAsync(new Uri(service.Get()));
    }

    /// <summary>
    /// Refreshes the ListView's ItemsSource
    /// </summary>
    public void RefreshItemsSource(Boolean b_firstLoad = false)
    {
        // A new collection on each call, so rows from an earlier refresh do not remain.
        tempDbList = new ObservableCollection<Helpers.Database>();

        if (b_firstLoad)
        {
            str_srcFilter = Settings.Current.str_SrcLangFilter;
            str_tarFilter = Settings.Current.str_TarLangFilter;
        }

        foreach (var d in MVM.databaseModel.databases.DbList)
        {
            // With the filter on, an empty side matches anything: source "de" and no target keeps
            // only databases whose SourceLan is "de", and both set requires both to match; with
            // the filter off, every database is listed.
            if (b_langFilter)
            {
                if(String.IsNullOrEmpty(str_srcFilter) && String.IsNullOrEmpty(str_tarFilter))
                {
                    tempDbList.Add(d.Clone());
                }
                else if (String.IsNullOrEmpty(str_srcFilter) && !String.IsNullOrEmpty(str_tarFilter))
                {
                    if(d.TargetLan == str_tarFilter)
                    {
                        tempDbList.Add(d.Clone());
                    }
                }
                else if (!String.IsNullOrEmpty(str_srcFilter) && String.IsNullOrEmpty(str_tarFilter))
                {
                    if (d.SourceLan == str_srcFilter)
                    {
                        tempDbList.Add(d.Clone());
                    }
                }
                else if (d.SourceLan == str_srcFilter && d.TargetLan == str_tarFilter)
                {
                    tempDbList.Add(d.Clone());
                }
            }
            else
            {
                tempDbList.Add(d.Clone());
            }
        }

        DatabaseListView.ItemsSource = tempDbList;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    /// <summary>
    /// On Apply: Saves db settings and clears mvm learn and query data
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void ApplyBtn_Clicked(object sender, EventArgs e)
    {
        //setting all active state of all dbs to inactive before applying
        if (b_langFilter)
        {
            // With the filter on, tempDbList may hold only part of the list, so every database is
            // first set inactive and then the listed ones get their state; with A, B, C stored and
            // only A (active) and C (inactive) listed, A ends active and B and C inactive.
            foreach (var h in MVM.databaseModel.databases.DbList)
            {
                h.Active = false;
            }

            foreach (var db in tempDbList)
            {
                // Items are matched by DB; First throws if no stored database has that DB.
                MVM.databaseModel.databases.DbList.Where(x => x.DB == db.DB).First().Active = db.Active;
            }
        }
        else
        {
            // Without the filter, every database was listed, so the stored list is replaced by a
            // new collection of the listed items.
            MVM.databaseModel.databases.DbList = new(tempDbList);
        }

        // Settings are saved before connections are rebuilt and data cleared, and only then is the
        // page popped.
        MVM.databaseModel.SerializeSettings();
        MVM.databaseModel.UpdateConnections();
        MVM.ClearData();
        Application.Current.MainPage.Navigation.PopAsync();
    }

    /// <summary>
    /// Enables all databases (setting field to true)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void EnableAllBtn_Clicked(object sender, EventArgs e)
    {
        //toggle all database selections to true
        foreach (var d in tempDbList)
        {
            // Affects only the listed items and is stored only by Apply.
            d.Active = true;
        }
    }

    /// <summary>
    /// Disables all databases (setting field to false)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void DisableAllBtn_Clicked(object sender, EventArgs e)
    {
        //togggle all databse selection to false
        foreach (var d in tempDbList)
        {
            d.Active = false;
        }
    }

    /// <summary>
    /// Clears the list selection
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void DatabaseListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // Resetting the selection keeps a tapped row from staying highlighted.
        DatabaseListView.SelectedItem = null;
    }

    void AlterItem_Clicked(object sender)
    {
        // The view model handed to AlterationPage comes from the application's BindingContext, not
        // from MVM.
        Application.Current.MainPage.Navigation.PushAsync(new AlterationPage(sender as Helpers.Database, Application.Current.BindingContext as MainViewModel));
    }

    async void DeleteItem_Clicked(object sender)
    {
        // The list is refreshed and data cleared only when the delete reports success.
        if (await MVM.databaseModel.DeleteDatabaseData(sender as Helpers.Database))
        {
            RefreshItemsSource();
            MVM.ClearData();
        }
    }

    void ImpressumItem_Clicked(object sender)
    {
        // Shown as a popup through Mopups rather than pushed on the navigation stack.
        MopupService.Instance.PushAsync(new ImpressumPopupPage(sender as Helpers.Database));
    }

    /// <summary>
    /// Opens import page
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void AddDBBtn_Clicked(object sender, EventArgs e)
    {
        Navigation.PushAsync(new ImportTabbedPage(MVM));
    }

    /// <summary>
    /// ViewCell Context Actions
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>

    void ViewCell_BindingContextChanged(object sender, EventArgs e)
    {
        var viewCell = (ViewCell)sender;

        // A cell can have no binding context, and then no actions are built.
        if (viewCell == null || viewCell.BindingContext == null)
        {
            return;
        }

        // Cleared first so actions do not pile up when a cell gets a new binding context.
        viewCell.ContextActions.Clear();

        // The bound Database is passed as the command parameter, which each handler casts back.
        viewCell.ContextActions.Add(new MenuItem { Text = Texts.dbselection_impressum,
            Command = new Command(item => ImpressumItem_Clicked(item)),
            CommandParameter = viewCell.BindingContext });

        // Alteration is offered only for databases that allow it; impressum and delete are always
        // added.
        if ((viewCell.BindingContext as Helpers.Database).AlterationEnabled)
        {
            viewCell.ContextActions.Add(new MenuItem
            {
                Text = Texts.dbselection_alter,
                Command = new Command(item => AlterItem_Clicked(item)),
                CommandParameter = viewCell.BindingContext
            });
        }
        
        viewCell.ContextActions.Add(new MenuItem {Text = Texts.dbselection_delete,
            Command=new Command(item=>DeleteItem_Clicked(item)),
            CommandParameter=viewCell.BindingContext });
    }
}
