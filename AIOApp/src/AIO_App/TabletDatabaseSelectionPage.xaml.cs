/*
 * Shows the dictionary list beside two columns of language flags and keeps every edit on cloned
 * dictionaries until Apply writes them back. The constructor loads the saved filter state,
 * registers and colors the flag cells, then fills the list through RefreshItemsSource. Flag taps
 * work in two modes chosen by the filter switch. In filter mode each side holds one flag whose
 * path narrows the list. Otherwise each side collects several flags, and the Select methods switch
 * on the matching clones. Apply copies the clones' Active values into the model, saves the filter
 * settings and leaves the page.
 */
using System.Collections.ObjectModel;
using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Microsoft.Maui.Controls.Internals;


using Mopups.Interfaces;
using Mopups.Pages;
using Mopups.Services;

namespace AIO_App;

public partial class TabletDatabaseSelectionPage : ContentPage
{
    // The tablet's dictionary selection: the list of DatabaseSelectionPage beside the language
    // flags of LanguageSelectionPage, applied together.
    private MainViewModel MVM;
    private LanguageViewModel LVM;
    /// <summary>
    /// Clones of the model's dictionaries shown in the list; toggles, Enable all and Disable all
    /// change only these until Apply.
    /// </summary>
    private ObservableCollection<Database> tempDbList;
    /// <summary>
    /// Flag paths selected outside filter mode, several per side; they drive the Select methods and
    /// are emptied on entering filter mode.
    /// </summary>
    private List<string> ActiveSrcLangList;
    private List<string> ActiveTarLangList;
    /// <summary>
    /// Mode flag mirrored by the switch: true means one flag per side narrows the list, false means
    /// flags switch dictionaries on.
    /// </summary>
    private bool b_langFilter;
    /// <summary>
    /// Path of the single selected flag per side in filter mode; empty means that side is not
    /// restricted.
    /// </summary>
    private string str_srcFilter = "";
    private string str_tarFilter = "";

    // The elements that InitializeComponent (TabletDatabaseSelectionPage.Layout.cs) creates.
    private ColumnDefinition column1, column2, col1, col2;
    private RowDefinition row0, row1, row2, row3, row4, row5, row6, row7, row8, row9, row10, row11;
    private Label TitleLbl, TitleLabel, srcLbl, tarLbl, FilterLbl;
    private LinebreakButton AddDBBtn, EnableAllBtn, DisableAllBtn, ApplyBtn;
    private ListView DatabaseListView;
    private Grid LanGrid;
    private Switch FilterSwitch;
    private StackLayout mainStack;
    /// <summary>
    /// Cells are named by row and then column: rows 1 to 11, column 0 for source and 1 for target,
    /// so LanCell111 is the target cell of row 11.
    /// </summary>
    private StackLayout LanCell10, LanCell11, LanCell20, LanCell21, LanCell30, LanCell31, LanCell40, LanCell41, LanCell50, LanCell51, LanCell60, LanCell61, LanCell70, LanCell71, LanCell80, LanCell81, LanCell90, LanCell91, LanCell100, LanCell101, LanCell110, LanCell111;
    private Image LanCellImg10, LanCellImg11, LanCellImg20, LanCellImg21, LanCellImg30, LanCellImg31, LanCellImg40, LanCellImg41, LanCellImg50, LanCellImg51, LanCellImg60, LanCellImg61, LanCellImg70, LanCellImg71, LanCellImg80, LanCellImg81, LanCellImg90, LanCellImg91, LanCellImg100, LanCellImg101, LanCellImg110, LanCellImg111;
    private Label LanCellLbl10, LanCellLbl11, LanCellLbl20, LanCellLbl21, LanCellLbl30, LanCellLbl31, LanCellLbl40, LanCellLbl41, LanCellLbl50, LanCellLbl51, LanCellLbl60, LanCellLbl61, LanCellLbl70, LanCellLbl71, LanCellLbl80, LanCellLbl81, LanCellLbl90, LanCellLbl91, LanCellLbl100, LanCellLbl101, LanCellLbl110, LanCellLbl111;

    public TabletDatabaseSelectionPage(MainViewModel mvm)
    {
        MVM = mvm;
        ActiveSrcLangList = new List<string>();
        ActiveTarLangList = new List<string>();
        // The filter fields start from the saved settings, so the flags and the switch show the
        // last applied state.
        b_langFilter = Settings.Current.b_LanguageFilter;
        str_srcFilter = Settings.Current.str_SrcLangFilter;
        str_tarFilter = Settings.Current.str_TarLangFilter;

        InitializeComponent();

        BindingContext = MVM;
        mainStack.BackgroundColor = MVM.BackgroundColor;
        DatabaseListView.BackgroundColor = MVM.ListColor;

        TitleLbl.Text = Texts.dbselection_title;
        AddDBBtn.Text = Texts.dbselection_add;
        EnableAllBtn.Text = Texts.dbselection_enable;
        DisableAllBtn.Text = Texts.dbselection_disable;
        ApplyBtn.Text = Texts.dbselection_apply;
        TitleLabel.Text = Texts.languageselection_title;
        srcLbl.Text = Texts.import_srcLang;
        tarLbl.Text = Texts.import_tarLang;
        FilterLbl.Text = Texts.language_filter;

        ToolbarItems.Add(new ToolbarItem { Text = Texts.menu_help, Priority = 0, Order = ToolbarItemOrder.Primary });
        // The toolbar item opens the URL returned by the IHelpUrl dependency service in the system
        // launcher.
        ToolbarItems.ElementAt(0).Clicked += (sender, e) => Launcher.OpenAsync(new Uri(DependencyService.Get<IHelpUrl>().Get()));

        // There is no XAML, so the flag cells are registered by hand for FindByName under the
        // names LanCell{row}{column}.
        INameScope nameScope = new NameScope();
        NameScope.SetNameScope(this, nameScope);
        // The Frame's content, the StackLayout, is what gets registered; handlers reach the Frame
        // again through Parent, because the Frame carries the selection color.
        foreach (Frame frame in LanGrid.Children.OfType<Frame>())
            nameScope.RegisterName("LanCell" + Grid.GetRow(frame) + Grid.GetColumn(frame), frame.Content);

        // As in LanguageSelectionPage: Green is a selected flag, LightGray a language without a
        // dictionary.
        LVM = new LanguageViewModel(values.Languages, values.Paths, "other.gif", "other.gif");
        // Rows start at 1, so language i-1 fills row i. Each language therefore needs a registered
        // cell in both columns, or FindByName returns null.
        for (int i = 1; i < LVM.LanguageList.Count + 1; i++)
        {
            for (int column = 0; column < 2; column++)
            {
                StackLayout cell = this.FindByName("LanCell" + i + column) as StackLayout;
                string filter = column == 0 ? str_srcFilter : str_tarFilter;
                (cell.Children[0] as Image).Source = LVM.LanguageList[i - 1].s_path;
                (cell.Children[1] as Label).Text = LVM.LanguageList[i - 1].s_lang;
                // A flag starts green only in filter mode and only when its path equals the saved
                // filter. The multi-selection lists start empty, so outside filter mode no flag
                // starts green.
                if (b_langFilter && !string.IsNullOrEmpty(filter) && LVM.LanguageList[i - 1].s_path == filter)
                {
                    (cell.Parent as Frame).BackgroundColor = Colors.Green;
                }
                // The gray check runs after the green one, so a saved filter flag without a
                // matching dictionary ends up gray, and the tap handlers ignore it.
                if (column == 0 ? !MVM.databaseModel.DBExistsForSrcLan(LVM.LanguageList[i - 1].s_path) : !MVM.databaseModel.DBExistsForTarLan(LVM.LanguageList[i - 1].s_path))
                {
                    (cell.Parent as Frame).BackgroundColor = Colors.LightGray;
                }
            }
        }

        RefreshItemsSource();
    }

    /// <summary>
    /// Rebuilds the list from fresh clones of the dictionaries, as DatabaseSelectionPage does; in
    /// filter mode only those matching the selected source and target flags (an unset side
    /// matches all). Toggles not yet applied are dropped. The callers' flags say why they refresh
    /// (the filter changed, the dictionaries changed); the rebuild is the same for all.
    /// </summary>
    public void RefreshItemsSource(bool b_filterChanged = false, bool b_databasesChanged = false, bool b_unused = false)
    {
        // A new collection is built and assigned on each call, so the list shows fresh clones and
        // earlier toggles are dropped.
        tempDbList = new ObservableCollection<Database>();
        foreach (Database d in MVM.databaseModel.databases.DbList)
        {
            // Example: with the filter on, the source filter set to path P and the target filter
            // empty, a dictionary with SourceLan P passes whatever its TargetLan. With both
            // filters empty, every dictionary passes, as it does with the filter off.
            if (!b_langFilter
                || ((string.IsNullOrEmpty(str_srcFilter) || d.SourceLan == str_srcFilter)
                    && (string.IsNullOrEmpty(str_tarFilter) || d.TargetLan == str_tarFilter)))
            {
                tempDbList.Add(d.Clone());
            }
        }
        DatabaseListView.ItemsSource = tempDbList;
    }

    /// <summary>
    /// Applies the list as DatabaseSelectionPage does and saves the language filter as
    /// LanguageSelectionPage does.
    /// </summary>
    private void ApplyBtn_Clicked(object sender, EventArgs e)
    {
        if (b_langFilter)
        {
            // Dictionaries hidden by the filter end up inactive.
            foreach (Database h in MVM.databaseModel.databases.DbList)
            {
                h.Active = false;
            }
            foreach (Database db in tempDbList)
            {
                // Clones are matched back to the model by DB. Each clone came from DbList, so
                // First finds the original whose Active value is overwritten.
                MVM.databaseModel.databases.DbList.Where(x => x.DB == db.DB).First().Active = db.Active;
            }
        }
        else
        {
            // With the filter off, the list holds a clone of every dictionary in DbList order, so
            // it replaces DbList as a whole.
            MVM.databaseModel.databases.DbList = new(tempDbList);
        }

        // The working filter state becomes the saved state that the constructor reads on the next
        // visit.
        Settings.Current.b_LanguageFilter = b_langFilter;
        Settings.Current.str_SrcLangFilter = str_srcFilter;
        Settings.Current.str_TarLangFilter = str_tarFilter;

        // Saving, updating connections and clearing data follow the writes above, so all three see
        // the new Active values.
        MVM.databaseModel.SerializeSettings();
        MVM.databaseModel.UpdateConnections();
        MVM.ClearData();
        Application.Current.MainPage.Navigation.PopAsync();
    }

    private void EnableAllBtn_Clicked(object sender, EventArgs e)
    {
        // Only the clones in the list change. In filter mode the hidden dictionaries stay as Apply
        // leaves them, which is inactive.
        foreach (Database d in tempDbList)
        {
            d.Active = true;
        }
    }

    private void DisableAllBtn_Clicked(object sender, EventArgs e)
    {
        foreach (Database d in tempDbList)
        {
            d.Active = false;
        }
    }

    private void DatabaseListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // Rows are toggled with their switch, so a selection is cleared at once.
        DatabaseListView.SelectedItem = null;
    }

    private void AlterItem_Clicked(object sender)
    {
        // The Database passed is the row's clone from tempDbList, taken from the menu item's
        // CommandParameter.
        Navigation.PushAsync(new AlterationPage(sender as Database, MVM));
    }

    private async void DeleteItem_Clicked(object sender)
    {

        // When deletion succeeds, the list is rebuilt from the model, which also drops toggles not
        // yet applied.
        if (await MVM.databaseModel.DeleteDatabaseData(sender as Database))
        {      
            this.RefreshItemsSource(false, true, false);
            MVM.ClearData();
        }
    }

    private void ImpressumItem_Clicked(object sender)
    {
        // Shows the row's dictionary in an animated Mopups popup.
        MopupService.Instance.PushAsync(new ImpressumPopupPage(sender as Database), true);
    }

    private void AddDBBtn_Clicked(object sender, EventArgs e)
    {
       Navigation.PushAsync(new ImportTabbedPage(this.MVM));
    }

    private void ViewCell_BindingContextChanged(object sender, EventArgs e)
    {           
        ViewCell viewCell = (ViewCell)sender;
        if ((viewCell == null) || (viewCell.BindingContext == null)) return;

        // Cells can be reused for other rows, so the old menu items are cleared to avoid
        // duplicates or items bound to a previous Database.
        viewCell.ContextActions.Clear();

        MenuItem curMenuItemImpressum = new MenuItem();
        curMenuItemImpressum.Text = AIO_AppMaui.Resources.Texts.dbselection_impressum;
        // The Command hands its CommandParameter, the row's Database, to the handler as sender.
        curMenuItemImpressum.Command = new Command((object item) => { this.ImpressumItem_Clicked(item); });
        curMenuItemImpressum.CommandParameter = viewCell.BindingContext;
        viewCell.ContextActions.Add(curMenuItemImpressum);

        // The alteration entry appears only for dictionaries that allow it; impressum and delete
        // are always added.
        if ((viewCell.BindingContext as Database).AlterationEnabled)
        {
            MenuItem curMenuItemAlteration = new MenuItem();
            curMenuItemAlteration.Text = AIO_AppMaui.Resources.Texts.dbselection_alter;
            curMenuItemAlteration.Command = new Command((object item) => { this.AlterItem_Clicked(item); });
            curMenuItemAlteration.CommandParameter = viewCell.BindingContext;
            viewCell.ContextActions.Add(curMenuItemAlteration);
        }

        MenuItem curMenuItemDelete = new MenuItem();
        curMenuItemDelete.Text = AIO_AppMaui.Resources.Texts.dbselection_delete;
        curMenuItemDelete.Command = new Command((object item) => { this.DeleteItem_Clicked(item); });
        curMenuItemDelete.CommandParameter = viewCell.BindingContext;
        viewCell.ContextActions.Add(curMenuItemDelete);        
    }

    private void TapGestureRecognizer_SrcTapped(object sender, EventArgs e)
    {
        Frame curActiveFrame = (sender as StackLayout).Parent as Frame;

        // A gray flag has no dictionary for that side, so tapping it changes nothing.
        if ((curActiveFrame.BackgroundColor == Colors.LightGray)) return;

        // Filter mode allows one flag per side, so any other green source flag is reset before the
        // tapped one is handled.
        if (this.b_langFilter && !string.IsNullOrEmpty(this.str_srcFilter))
        {
            for (int i = 1; i < this.LVM.LanguageList.Count + 1; i++)
            {
                Frame curFrame = (this.FindByName("LanCell" + i.ToString() + "0") as StackLayout).Parent as Frame;
                if ((curFrame.BackgroundColor == Colors.Green) && (curFrame != curActiveFrame))
                {
                    curFrame.BackgroundColor = null;
                }
            }
        }

        // A null background is the unselected state; a tap on it selects the flag, and a tap on a
        // green flag deselects it.
        if (curActiveFrame.BackgroundColor == null)
        {
            curActiveFrame.BackgroundColor = Colors.Green;

            if (this.b_langFilter)
            {
                // The File of the image source is the s_path string the constructor assigned,
                // because a plain file path string becomes a FileImageSource.
                this.str_srcFilter = (((curActiveFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File;
            }
            else
            {
                this.ActiveSrcLangList.Add((((curActiveFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File);
            }
        }
        else
        {
            curActiveFrame.BackgroundColor = null;

            if (this.b_langFilter)
            {
                this.str_srcFilter = string.Empty;
            }
            else
            {
                ActiveSrcLangList.Remove((((curActiveFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File);
            }
        }

        // In filter mode the tap only changes which dictionaries are listed; their Active values
        // are left alone.
        if (b_langFilter)
        {
            this.RefreshItemsSource(true, false, false);
            return;
        }

        // Example: sources {A} with no target selects every dictionary from A. Sources {A} with
        // targets {B} falls to the last branch and selects only A to B.
        if ((this.ActiveSrcLangList.Count != 0) && (this.ActiveTarLangList.Count == 0))
        {
            SelectTempDatabasesBySrcLang(this.ActiveSrcLangList);
        }
        else if ((this.ActiveTarLangList.Count != 0) && (this.ActiveSrcLangList.Count == 0))
        {
            SelectTempDatabasesByTarLang(this.ActiveTarLangList);
        }
        else
        {
            // Reached when both lists are filled or both are empty; with both empty the nested
            // loops never run, so every dictionary ends inactive.
            SelectTempDatabasesByLanguage(this.ActiveSrcLangList, this.ActiveTarLangList);
        }
    }

    private void TapGestureRecognizer_TarTapped(object sender, EventArgs e)
    {
        // Mirrors TapGestureRecognizer_SrcTapped for the target column, which is column 1, using
        // str_tarFilter and ActiveTarLangList.
        Frame curActiveFrame = (sender as StackLayout).Parent as Frame;

        if ((curActiveFrame.BackgroundColor == Colors.LightGray)) return;

        if (this.b_langFilter && !string.IsNullOrEmpty(this.str_tarFilter))
        {
            for (int i = 1; i < this.LVM.LanguageList.Count + 1; i++)
            {
                Frame curFrame = (this.FindByName("LanCell" + i.ToString() + "1") as StackLayout).Parent as Frame;
                if ((curFrame.BackgroundColor == Colors.Green) && (curFrame != curActiveFrame))
                {
                    curFrame.BackgroundColor = null;
                }
            }
        }


        if (curActiveFrame.BackgroundColor == null)
        {
            curActiveFrame.BackgroundColor = Colors.Green;

            if (this.b_langFilter)
            {
                this.str_tarFilter = (((curActiveFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File;
            }
            else
            {
                this.ActiveTarLangList.Add((((curActiveFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File);
            }
        }
        else
        {
            curActiveFrame.BackgroundColor = null;

            if (this.b_langFilter)
            {
                this.str_tarFilter = string.Empty;
            }
            else
            {
                this.ActiveTarLangList.Remove((((curActiveFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File);
            }
        }

        if (b_langFilter)
        {
            this.RefreshItemsSource(true, false, false);
            return;
        }

        if ((this.ActiveSrcLangList.Count != 0) && (this.ActiveTarLangList.Count == 0))
        {
            SelectTempDatabasesBySrcLang(this.ActiveSrcLangList);
        }
        else if ((this.ActiveTarLangList.Count != 0) && (this.ActiveSrcLangList.Count == 0))
        {
            SelectTempDatabasesByTarLang(this.ActiveTarLangList);
        }
        else
        {
            SelectTempDatabasesByLanguage(this.ActiveSrcLangList, this.ActiveTarLangList);
        }
    }

    /// <summary>
    /// Every clone is switched off first, then pairs from the two lists are switched on. Example:
    /// sources {A, B} and targets {C} activate A to C and B to C, but not A to D.
    /// </summary>
    public void SelectTempDatabasesByLanguage(List<string> str_srcLan, List<string> str_tarLan)
    {
        foreach (Database curTempDb in tempDbList)
        {
            curTempDb.Active = false;
        }

        for (int i = 0; i < str_srcLan.Count; i++)
        {
            for (int j = 0; j < str_tarLan.Count; j++)
            {
                foreach (Database curTempDb in tempDbList)
                {
                    if ((curTempDb.SourceLan == str_srcLan[i]) && (curTempDb.TargetLan == str_tarLan[j]))
                    {
                        curTempDb.Active = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Activates clones whose source matches any listed path, whatever their target; all others end
    /// inactive.
    /// </summary>
    public void SelectTempDatabasesBySrcLang(List<string> str_srcLanList)
    {
        foreach (Database curTempDb in tempDbList)
        {
            curTempDb.Active = false;
        }

        for (int i = 0; i < str_srcLanList.Count; i++)
        {
            foreach (Database curTempDb in tempDbList)
            {
                if ((curTempDb.SourceLan == str_srcLanList[i]))
                {
                    curTempDb.Active = true;
                }
            }
        }
    }

    /// <summary>
    /// Activates clones whose target matches any listed path, whatever their source; all others end
    /// inactive.
    /// </summary>
    public void SelectTempDatabasesByTarLang(List<string> str_tarLanList)
    {
        foreach (Database curTempDb in tempDbList)
        {
            curTempDb.Active = false;
        }

        for (int i = 0; i < str_tarLanList.Count; i++)
        {
            foreach (Database curTempDb in tempDbList)
            {
                if ((curTempDb.TargetLan == str_tarLanList[i]))
                {
                    curTempDb.Active = true;
                }
            }
        }
    }

    private void FilterSwitch_Toggled(object sender, ToggledEventArgs e)
    {
        // Returns when the field already matches the switch, so a Toggled event that changes
        // nothing leaves the selection as it is.
        if (this.b_langFilter == ((sender as Switch).IsToggled)) return;
        {
            this.b_langFilter = !this.b_langFilter;

            // Leaving filter mode drops the single-flag filters. Entering it drops the
            // multi-selection lists, so the two modes' states never mix.
            if (this.b_langFilter == false)
            {
                this.str_srcFilter = string.Empty;
                this.str_tarFilter = string.Empty;
            }
            else
            {
                this.ActiveSrcLangList.Clear();
                this.ActiveTarLangList.Clear();
            }

            // Every green flag in both columns is reset, because a selection from the old mode has
            // no meaning in the new one. Gray flags keep their color.
            for (int i = 1; i < this.LVM.LanguageList.Count + 1; i++)
            {

                Frame curSrcFrame = (this.FindByName("LanCell" + i.ToString() + "0") as StackLayout).Parent as Frame;
                if (curSrcFrame.BackgroundColor == Colors.Green)
                {
                    curSrcFrame.BackgroundColor = null;
                }

                Frame curTarFrame = (this.FindByName("LanCell" + i.ToString() + "1") as StackLayout).Parent as Frame;
                if (curTarFrame.BackgroundColor == Colors.Green)
                {
                    curTarFrame.BackgroundColor = null;
                }
            }
        }

        // After a switch both filters are empty, so the rebuilt list shows every dictionary, and
        // toggles not yet applied are dropped.
        this.RefreshItemsSource(false, false, false);

        return;
    }
}
