/*
 * Lets the user pick source and target languages from a grid of flag cells and narrows the
 * database selection to match. The constructor restores the saved filter settings, fills each
 * cell's image and label from the language list, marks the saved filter languages green and greys
 * out languages with no database. The tap handlers toggle a cell's green background and record the
 * choice either as a single filter string (filter mode) or in multi-select lists. The switch
 * handler swaps between the two modes and clears the state of the mode being left. Apply turns the
 * current state into a database-model selection call, saves the filter settings, clears the view
 * model's data and returns to the previous page.
 */
using Mopups.Services;
using Microsoft.Maui.Controls.Xaml;
using AIO_App.Helpers;
using AIO_App.Models;

namespace AIO_App;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LanguageSelectionPage : ContentPage
{
    private MainViewModel MVM;
    private LanguageViewModel LVM;
    /// <summary>
    /// Flag file paths chosen in multi-select mode (filter switch off), kept in step with the green
    /// source cells; emptied when filter mode is switched on.
    /// </summary>
    private List<string> ActiveSrcLangList;
    private List<string> ActiveTarLangList;
    /// <summary>
    /// True means single-filter mode: at most one source and one target, held in str_srcFilter and
    /// str_tarFilter, which are the only selection values written back to Settings.
    /// </summary>
    private bool b_langFilter;
    private string str_srcFilter = "";
    private string str_tarFilter = "";

    public LanguageSelectionPage(MainViewModel mvm)
	{
        MVM = mvm;
        BindingContext = MVM;
        ActiveSrcLangList = new List<string>();
        ActiveTarLangList = new List<string>();
        b_langFilter = Settings.Current.b_LanguageFilter;
        str_srcFilter = Settings.Current.str_SrcLangFilter;
        str_tarFilter = Settings.Current.str_TarLangFilter;
        InitializeComponent();

        BindingContext = MVM;
        mainStack.BackgroundColor = MVM.BackgroundColor;
        srcLbl.Text = AIO_AppMaui.Resources.Texts.import_srcLang;
        tarLbl.Text = AIO_AppMaui.Resources.Texts.import_tarLang;
        
        ApplyButton.Text = AIO_AppMaui.Resources.Texts.languageselection_apply;
        FilterLbl.Text = AIO_AppMaui.Resources.Texts.language_filter;
        TitleLabel.Text = AIO_AppMaui.Resources.Texts.languageselection_title;
        
        ToolbarItems.Add(new ToolbarItem
        {
            Text = AIO_AppMaui.Resources.Texts.menu_help,
            Priority = 0,
            Order = ToolbarItemOrder.Primary
        });
        // The help item is the only toolbar item added here, so index 0 refers to it.
        ToolbarItems.ElementAt(0).Clicked += OpenHelp;

        //////////////////////
        //   ui / design
        //////////////////////
        LVM = new LanguageViewModel(AIO_AppMaui.Resources.values.Languages, AIO_AppMaui.Resources.values.Paths, "other.gif", "other.gif");
        {
            // Cells are named by 1-based language index plus a column digit, 0 for source and 1
            // for target; the third language, for example, uses LanCellImg30 and LanCellImg31, so
            // the XAML needs one pair of cells per list entry.
            for (int i = 1; i < LVM.LanguageList.Count+1; i++)
            {
                Image img = FindByName("LanCellImg" + i + "0") as Image;
                Label lbl = FindByName("LanCellLbl" + i + "0") as Label;
                // The flag path set here is read back later as FileImageSource.File and used as
                // the language key for filters and database calls.
                img.Source = LVM.LanguageList[i - 1].s_path;
                if(b_langFilter && !string.IsNullOrEmpty(str_srcFilter) && LVM.LanguageList[i - 1].s_path == str_srcFilter)
                {
                    (img.Parent.Parent as Frame).BackgroundColor = Colors.Green;
                }
                lbl.Text = LVM.LanguageList[i - 1].s_lang;
                
                // This check runs after the green mark, so a saved filter language with no source
                // database ends up grey, and grey cells ignore taps.
                if (!MVM.databaseModel.DBExistsForSrcLan(LVM.LanguageList[i - 1].s_path))
                {
                    (img.Parent.Parent as Frame).BackgroundColor = Colors.LightGray;
                }

                ///////////////////
                //  target language
                img = FindByName("LanCellImg" + i + "1") as Image;
                lbl = FindByName("LanCellLbl" + i + "1") as Label;
                img.Source = LVM.LanguageList[i - 1].s_path;
                if (b_langFilter && !string.IsNullOrEmpty(str_tarFilter) && LVM.LanguageList[i - 1].s_path == str_tarFilter)
                {
                    (img.Parent.Parent as Frame).BackgroundColor = Colors.Green;
                }
                lbl.Text = LVM.LanguageList[i - 1].s_lang;

                if (!MVM.databaseModel.DBExistsForTarLan(LVM.LanguageList[i - 1].s_path)) 
                {
                    (img.Parent.Parent as Frame).BackgroundColor = Colors.LightGray;
                }
            }
        }
        
    }

    /// <summary>
    /// Navigate and open Help page (Locale depended)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void OpenHelp(object sender, EventArgs e)
    {
        // The help address comes from the registered IHelpUrl implementation and is opened outside
        // the app.
        Launcher.OpenAsync(new Uri(DependencyService.Get<IHelpUrl>().Get()));
    }

    //////////////////////////////
    //  2x GestureRecognizers
    //////////////////////////////
    
    /// <summary>
    /// Selcet SRC language Gesture
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TapGestureRecognizer_SrcTapped(object sender, EventArgs e)
    {
        // The gesture sits on the inner StackLayout, while its parent Frame's background holds the
        // cell state: LightGray means unavailable, Green selected, null unselected.
        Frame ClickedFrame = (sender as StackLayout).Parent as Frame;
        // lan flag not avail
        if (ClickedFrame.BackgroundColor == Colors.LightGray)
        {
            return;
        }

        // if filter on remove old source language
        if (b_langFilter && !string.IsNullOrEmpty(str_srcFilter))
        {
            // In filter mode only one source cell may be green, so every other green source cell
            // is reset before the tapped cell is toggled.
            for (int i = 1; i < LVM.LanguageList.Count + 1; i++)
            {
                Frame LanFrame = this.FindByName<StackLayout>("LanCell" + i + "0").Parent as Frame;
                if (LanFrame.BackgroundColor == Colors.Green && LanFrame != ClickedFrame)
                {
                    LanFrame.BackgroundColor = null;
                }
            }
        }

        // A null background means unselected, so the tap selects the cell; tapping a green cell in
        // filter mode instead empties str_srcFilter.
        if (ClickedFrame.BackgroundColor == null)
        {
            ClickedFrame.BackgroundColor = Colors.Green;
            if (b_langFilter)
            {
                str_srcFilter = (((ClickedFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File;
            }
            else
            {
                // Adding happens only from the unselected state and removing only from the green
                // state, so the list holds no duplicates.
                ActiveSrcLangList.Add((((ClickedFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File);
            }
        }
        else
        {
            ClickedFrame.BackgroundColor = null;
            if (b_langFilter)
            {
                str_srcFilter = string.Empty;
            }
            else
            {
                ActiveSrcLangList.Remove((((ClickedFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File);
            }
        }
    }

    /// <summary>
    /// Selcet TAR language Gesture
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TapGestureRecognizer_TarTapped(object sender, EventArgs e)
    {

        // Mirrors the source handler, but works on column-1 cells and the target fields.
        Frame ClickedFrame = (sender as StackLayout).Parent as Frame;
        // lan flag not avail
        if (ClickedFrame.BackgroundColor == Colors.LightGray)
        {
            return;
        }

        // if filter on remove old target language
        if (b_langFilter && !string.IsNullOrEmpty(str_tarFilter))
        {
            for (int i = 1; i < LVM.LanguageList.Count + 1; i++)
            {
                Frame LanFrame = this.FindByName<StackLayout>("LanCell" + i + "1").Parent as Frame;
                if (LanFrame.BackgroundColor == Colors.Green && LanFrame != ClickedFrame)
                {
                    LanFrame.BackgroundColor = null;
                }
            }
        }

        if (ClickedFrame.BackgroundColor == null)
        {
            ClickedFrame.BackgroundColor = Colors.Green;
            if (b_langFilter)
            {
                str_tarFilter = (((ClickedFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File;
            }
            else
            {
                ActiveTarLangList.Add((((ClickedFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File);
            }
        }
        else
        {
            ClickedFrame.BackgroundColor = null;
            if (b_langFilter)
            {
                str_tarFilter = string.Empty;
            }
            else
            {
                ActiveTarLangList.Remove((((ClickedFrame.Content as StackLayout).Children[0] as Image).Source as FileImageSource).File);
            }
        }

    }

    private void FilterSwitch_Toggled(object sender, ToggledEventArgs e)
    {
        // Returning when the switch already matches the field keeps the current selection from
        // being cleared.
        if(b_langFilter == (sender as Switch).IsToggled)
        {
            return;
        }
        b_langFilter = !b_langFilter;
        // Turning filter mode off discards the filter strings, and turning it on empties the
        // multi-select lists; in both cases the loop below clears every green mark but leaves grey
        // cells grey.
        if (!b_langFilter)
        {
            str_srcFilter = string.Empty;
            str_tarFilter = string.Empty;
        }
        else
        {
            ActiveSrcLangList.Clear();
            ActiveTarLangList.Clear();
        }
        // remove selection
        for (int i = 1; i < LVM.LanguageList.Count + 1; i++)
        {
            Frame LanFrame = this.FindByName<StackLayout>("LanCell" + i + "0").Parent as Frame;
            if (LanFrame.BackgroundColor == Colors.Green)
            {
                LanFrame.BackgroundColor = null;
            }
            LanFrame = this.FindByName<StackLayout>("LanCell" + i + "1").Parent as Frame;
            if (LanFrame.BackgroundColor == Colors.Green)
            {
                LanFrame.BackgroundColor = null;
            }
        }
    }
    
    private void ApplyButton_Clicked (object sender, EventArgs e)
    {
        // Filter mode rebuilds the lists from the two filter strings, so each list holds zero or
        // one entry, and SelectFilteredDatabases is called even when both lists are empty.
        if (b_langFilter)
        {
            ActiveSrcLangList.Clear();
            if (!string.IsNullOrEmpty(str_srcFilter))
            {
                ActiveSrcLangList.Add(str_srcFilter);
            }
            ActiveTarLangList.Clear();
            if (!string.IsNullOrEmpty(str_tarFilter))
            {
                ActiveTarLangList.Add(str_tarFilter);
            }
            MVM.databaseModel.SelectFilteredDatabases(ActiveSrcLangList, ActiveTarLangList);
        }
        else if(ActiveSrcLangList.Count != 0 || ActiveTarLangList.Count != 0)
        {
            // The multi-select call depends on which lists have entries: source only, target only,
            // or both. When both lists are empty, no selection call is made.
            if(ActiveSrcLangList.Count != 0 && ActiveTarLangList.Count == 0)
            {
                MVM.databaseModel.SelectDatabasesBySrcLang(ActiveSrcLangList);
            }
            else if(ActiveTarLangList.Count != 0 && ActiveSrcLangList.Count == 0)
            {
                MVM.databaseModel.SelectDatabasesByTarLang(ActiveTarLangList);
            }
            else
            {
                MVM.databaseModel.SelectDatabasesByLanguage(ActiveSrcLangList, ActiveTarLangList);
            }
        }
        // The settings are written on every apply, but only the mode flag and the filter strings
        // persist; multi-select choices are lost when the page closes.
        Settings.Current.b_LanguageFilter = b_langFilter;
        Settings.Current.str_SrcLangFilter = str_srcFilter;
        Settings.Current.str_TarLangFilter = str_tarFilter;
        // The view model's data is cleared before the page is popped, and the navigation call is
        // not awaited.
        MVM.ClearData();
        Application.Current.MainPage.Navigation.PopAsync();
    }
}
