/*
 * Lets the user change an already imported database's name, stylesheet, HTML page and icon without
 * importing it again. The constructor fills the name entry and labels, and each of the three
 * picker handlers stores the chosen file in a field. The apply handler copies whichever files were
 * picked into per-database folders under Library and updates the matching DbList entry. If that
 * database is active, it also updates the matching SQLite connection entry. It then saves the
 * settings, refreshes the previous page on the navigation stack and pops this page.
 */
using AIO_App;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Mopups.Interfaces;
using System.IO;
using System.Linq;

namespace AIO_App;

/// <summary>Datenbank verändern ohne sie nochmals neu zu importieren </summary>
public partial class AlterationPage : ContentPage
{
    //Dataien
    FileResult? m_cssData;
    /// <summary>
    /// Each field stays null until a file is picked and accepted, and the apply handler copies only
    /// the non-null ones.
    /// </summary>
    FileResult? m_htmlData;
    FileResult? m_iconData;

    /// <summary>
    /// The entry being edited: its Name is the old name used for lookups, its DB key names the
    /// copied files and its Folder picks the subfolder.
    /// </summary>
    private Helpers.Database AlterDatabase;
    private Models.MainViewModel MVM;
    public AlterationPage(Helpers.Database alterDatabase, Models.MainViewModel mvm)
    {
        InitializeComponent();

        //Variablen
        AlterDatabase = alterDatabase;
        MVM = mvm;

        DBNameEntry.Text = alterDatabase.Name;

        //Wichtig für korrekte Bindings
        BindingContext = MVM;
        // This is a one-time assignment, not a binding, so a later change to MVM.BackgroundColor
        // does not reach this stack.
        mainStack.BackgroundColor = MVM.BackgroundColor;

        //Labels Texte
        TitleLabel.Text = AIO_AppMaui.Resources.Texts.dbselection_alter;
        DBNameLbl.Text = AIO_AppMaui.Resources.Texts.import_dbname;
        CssSelectBtn.Text = AIO_AppMaui.Resources.Texts.import_css;
        IconSelectBtn.Text = AIO_AppMaui.Resources.Texts.import_icon;
        HtmlSelectBtn.Text = AIO_AppMaui.Resources.Texts.import_html;
        DBCreationBtn.Text = AIO_AppMaui.Resources.Texts.alter_apply;

        SelectedCssFileLbl.Text = AIO_AppMaui.Resources.Texts.alter_css;
        SelectedIconFileLbl.Text = AIO_AppMaui.Resources.Texts.alter_icon;
        SelectedHTMLFileLbl.Text = AIO_AppMaui.Resources.Texts.alter_impressum;
    }

    private async void CssSelectBtn_Clicked(object sender, EventArgs e)
    {
        try
        {
            m_cssData = await FilePicker.Default.PickAsync();

            if (m_cssData == null)
                return;

            // The check is case-sensitive, so "STYLE.CSS" is rejected; clearing the field on
            // rejection makes the apply handler skip the stylesheet.
            if (!m_cssData.FileName.EndsWith(".css"))
            {
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_format + Environment.NewLine + AIO_AppMaui.Resources.Texts.format_css, AIO_AppMaui.Resources.Texts.alert_ok);
                m_cssData = null;
                return;
            }

            SelectedCssFileLbl.Text = m_cssData.FileName;
        }
        catch { }
    }

    private async void HtmlSelectBtn_Clicked(object sender, EventArgs e)
    {
        try
        {
            m_htmlData = await FilePicker.Default.PickAsync();

            if (m_htmlData == null)
                return;

            if (!m_htmlData.FileName.EndsWith(".html"))
            {
                await Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, AIO_AppMaui.Resources.Texts.error_format + Environment.NewLine + AIO_AppMaui.Resources.Texts.format_html, AIO_AppMaui.Resources.Texts.alert_ok);
                m_htmlData = null;
                return;
            }

            SelectedHTMLFileLbl.Text = m_htmlData.FileName;
        }
        catch { }
    }

    private async void IconSelectBtn_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The picker is limited to the one file type that the IImageType service returns for
            // the current platform, and no extension check follows.
            m_iconData = await FilePicker.Default.PickAsync(new PickOptions { FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> { [DeviceInfo.Platform] = [DependencyService.Get<Helpers.IImageType>().Get()] }) });

            if (m_iconData == null)
                return;

            SelectedIconFileLbl.Text = m_iconData.FileName;
        }
        catch { }
    }

    private void DBCreationBtn_Clicked(object sender, EventArgs e)
    {
        // A duplicate is only an error when the name actually changes, because the unchanged name
        // is always found in DbList as this database itself.
        if (DBNameEntry.Text != AlterDatabase.Name && MVM.databaseModel.databases.DbList.Where(x => x.Name == DBNameEntry.Text).Count() > 0)
        {
            Application.Current.MainPage.DisplayAlert(AIO_AppMaui.Resources.Texts.alert_error, string.Format(AIO_AppMaui.Resources.Texts.error_duplicatedb, DBNameEntry.Text), AIO_AppMaui.Resources.Texts.alert_cancel);
            return;
        }

        var documents = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        // All three target folders sit in a Library folder beside Documents, each with a subfolder
        // named by the database's Folder.
        var DatabasesPath = Path.Combine(documents, "..", "Library", "Databases", AlterDatabase.Folder);
        var IconPath = Path.Combine(documents, "..", "Library", "img", "icon", AlterDatabase.Folder);
        var CssPath = Path.Combine(documents, "..", "Library", "img", "css", AlterDatabase.Folder);

        if (m_cssData != null)
        {
            // Overwriting lets a repeated change replace the earlier copy; CSS then stores the DB
            // key, the file name without ".css".
            File.Copy(m_cssData.FullPath, Path.Combine(CssPath, AlterDatabase.DB + ".css"), true);
            MVM.databaseModel.databases.DbList.Where(x => x.DB == AlterDatabase.DB).First().CSS = AlterDatabase.DB;
        }

        if (m_htmlData != null)
        {
            File.Copy(m_htmlData.FullPath, Path.Combine(DatabasesPath, AlterDatabase.DB + ".html"), true);
        }

        if (m_iconData != null)
        {
            // The extension keeps its dot, so picking "logo.png" for DB "abc" gives the icon name
            // "abc.png".
            var extension = m_iconData.FileName.Substring(m_iconData.FileName.LastIndexOf('.'));
            var iconname = AlterDatabase.DB + extension;
            var path = "";

            // Files delivered by the Android downloads provider are read from the public Download
            // folder by file name instead of from their FullPath.
            if (m_iconData.FullPath.Contains("com.android.providers.downloads"))
            {
                //Android mag keine Übergreifende Datein erstellen
                path = Path.Combine("/storage/emulated/0/Download/", m_iconData.FileName);
            }
            else
                path = m_iconData.FullPath;

            File.Copy(path, Path.Combine(IconPath, iconname), true);
            MVM.databaseModel.databases.DbList.Where(x => x.DB == AlterDatabase.DB).First().Icon = iconname;

            // The connection is found by AlterDatabase.Name, the name before any rename, which the
            // rename step below also relies on.
            if (MVM.databaseModel.databases.DbList.Where(x => x.DB == AlterDatabase.DB).First().Active)
                MVM.databaseModel.SQLiteConnections.Where(x => x.str_Name == AlterDatabase.Name).First().str_Icon = MVM.databaseModel.databases.DbList.Where(x => x.DB == AlterDatabase.DB).First().IconPath;
        }

        if (DBNameEntry.Text != AlterDatabase.Name)
        {
            MVM.databaseModel.databases.DbList.Where(x => x.DB == AlterDatabase.DB).First().Name = DBNameEntry.Text;

            if (MVM.databaseModel.databases.DbList.Where(x => x.DB == AlterDatabase.DB).First().Active)
                MVM.databaseModel.SQLiteConnections.Where(x => x.str_Name == AlterDatabase.Name).First().str_Name = DBNameEntry.Text;
        }

        // This writes the changed DbList entries to the saved settings so they persist.
        MVM.databaseModel.SerializeSettings();

        // The page below this one on the stack is the selection page that opened it, a tablet or
        // phone variant by device idiom. Refreshing it shows the new name and icon once this page
        // is popped.
        if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 2] as TabletDatabaseSelectionPage).RefreshItemsSource();
        else
            (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 2] as DatabaseSelectionPage).RefreshItemsSource();

        Application.Current.MainPage.Navigation.PopAsync();
    }
}
