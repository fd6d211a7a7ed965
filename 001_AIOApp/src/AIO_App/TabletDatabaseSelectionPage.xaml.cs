using AIO_App.Helpers;
using AIO_App.Models;


using Mopups.Interfaces;
using Mopups.Pages;
using Mopups.Services;

namespace AIO_App;

public partial class TabletDatabaseSelectionPage : ContentPage
{
    private async void DeleteItem_Clicked(object sender)
    {

        // The list and cached data are refreshed only when the delete reports success.
        if (await MVM.databaseModel.DeleteDatabaseData(sender as Database))
        {      
            this.RefreshItemsSource(false, true, false);
            MVM.ClearData();
        }
    }

    private void ImpressumItem_Clicked(object sender)
    {
        MopupService.Instance.PushAsync(new ImpressumPopupPage(sender as Database), true);
    }

    private void AddDBBtn_Clicked(object sender, EventArgs e)
    {
       Navigation.PushAsync(new ImportTabbedPage(this.MVM));
    }

    /// <summary>
    /// Menu items are rebuilt on each binding change because cells are reused for other databases;
    /// clearing first keeps entries from piling up.
    /// </summary>
    private void ViewCell_BindingContextChanged(object sender, EventArgs e)
    {           
        ViewCell viewCell = (ViewCell)sender;
        if ((viewCell == null) || (viewCell.BindingContext == null)) return;

        viewCell.ContextActions.Clear();

        MenuItem curMenuItemCopy = new MenuItem();
        curMenuItemCopy.Text = AIO_AppMaui.Resources.Texts.dbselection_impressum;
        curMenuItemCopy.Command = new Command((object item) => { this.ImpressumItem_Clicked(item); });
        curMenuItemCopy.CommandParameter = viewCell.BindingContext;
        viewCell.ContextActions.Add(curMenuItemCopy);

        // The alter entry is offered only for databases that allow it; impressum and delete are
        // always present.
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
        StackLayout curSelItem = (sender as StackLayout);
        Frame curActiveFrame = curSelItem.Parent as Frame;

        // A LightGray frame is ignored on tap, so it can never be selected or cleared here.
        if ((curActiveFrame.BackgroundColor == Colors.LightGray)) return;

        // In filter mode at most one source flag is green: turning on a new one first clears any
        // other green source frame, so str_srcFilter always names the single highlighted flag.
        if (this.b_langFilter && !string.IsNullOrEmpty(this.str_srcFilter))
        {
            for (int i = 1; i < this.LVM.LanguageList.Count + 1; i++)
            {
                // Flag frames are looked up by name as "LanCell" + index + column, with index
                // running 1..LanguageList.Count and column "0" for source, "1" for target; e.g.
                // the third target flag is "LanCell31".
                Frame curFrame = (this.FindByName("LanCell" + i.ToString() + "0") as StackLayout).Parent as Frame;
                if ((curFrame.BackgroundColor == Colors.Green) && (curFrame != curActiveFrame))
                {
                    curFrame.BackgroundColor = null;
                }
            }
        }

        // A null background means unselected; tapping toggles between null and Green.
        if (curActiveFrame.BackgroundColor == null)
        {
            curActiveFrame.BackgroundColor = Colors.Green;

            if (this.b_langFilter)
            {
                // The image file name of the flag is the language key compared against
                // Database.SourceLan and TargetLan.
                this.str_srcFilter = ((((curActiveFrame.Children[0] as StackLayout).Children[0] as Image)).Source as FileImageSource).File.ToString();
            }
            else
            {
                this.ActiveSrcLangList.Add(((((curActiveFrame.Children[0] as StackLayout).Children[0] as Image)).Source as FileImageSource).File.ToString());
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
                ActiveSrcLangList.Remove(((((curActiveFrame.Children[0] as StackLayout).Children[0] as Image)).Source as FileImageSource).File.ToString());
            }
        }

        // Filter mode leaves the Active flags alone and only rebuilds the list from the filter
        // strings.
        if (b_langFilter)
        {
            this.RefreshItemsSource(true, false, false);
            return;
        }

        // With only sources chosen, every database from those sources is active; with only
        // targets, every database into them; otherwise only exact pairs match. With both lists
        // empty the pair match finds nothing, so all databases become inactive.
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

    private void TapGestureRecognizer_TarTapped(object sender, EventArgs e)
    {
        StackLayout curSelItem = (sender as StackLayout);
        Frame curActiveFrame = curSelItem.Parent as Frame;

        if ((curActiveFrame.BackgroundColor == Colors.LightGray)) return;

        // Same single-selection rule as for source flags, on the target column.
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
                this.str_tarFilter = ((((curActiveFrame.Children[0] as StackLayout).Children[0] as Image)).Source as FileImageSource).File.ToString();
            }
            else
            {
                this.ActiveTarLangList.Add(((((curActiveFrame.Children[0] as StackLayout).Children[0] as Image)).Source as FileImageSource).File.ToString());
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
                this.ActiveTarLangList.Remove(((((curActiveFrame.Children[0] as StackLayout).Children[0] as Image)).Source as FileImageSource).File.ToString());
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
    /// Clears every Active flag first, then marks each database whose source and target both appear
    /// in the given lists; an empty list on either side leaves all inactive.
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
    /// Clears every Active flag, then activates any database whose SourceLan is in the list.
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
    /// Clears every Active flag, then activates any database whose TargetLan is in the list.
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
        // Returns when the flag already matches the switch, so a repeated Toggled event does not
        // clear selections twice.
        if (this.b_langFilter == ((sender as Switch).IsToggled)) return;
        {
            this.b_langFilter = !this.b_langFilter;

            // Leaving filter mode drops the single pair; entering it drops the multi-selection
            // lists, so the two modes never share state.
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

            // Every green flag in both columns is reset so the highlight matches the now-empty
            // selection.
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

        this.RefreshItemsSource(false, false, false);

        return;
    }
}
