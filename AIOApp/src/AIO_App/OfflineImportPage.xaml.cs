/*
 * Lets the user pick a .zip archive and import it as a set of databases stored in a folder named
 * after the archive, then activates them and offers an unlock step. The picked file is held in
 * m_fileData: file selection sets it, the import button requires it, and cancellation, a failed
 * import or a reset clear it. The page moves from selectionStack to a busy state, then to
 * unlockStack. Reset puts every control back to the selection state.
 */
using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using System;

namespace AIO_App;

public partial class OfflineImportPage : ContentPage
{
    /// <summary>
    /// Null means no valid archive is selected; the import button does nothing while it is null.
    /// </summary>
    FileResult? m_fileData = null;
    MainViewModel MVM;
    public OfflineImportPage(MainViewModel mvm)
    {
        InitializeComponent();

        MVM = mvm;
        // The page starts out idle, whatever state the shared view model was left in.
        MVM.IsBusy = false;
        BindingContext = MVM;

        TitleLabel.Text = Texts.offlineImport_Title;
        FileSelectBtn.Text = Texts.import_select;
        DBImportBtn.Text = Texts.import_create;
        UnlockZipBtn.Text = Texts.offlineImport_Unlock;
        ResetBtn.Text = Texts.offlineImport_Reset;

        SelectedDBFileLbl.Text = Texts.import_noFile;
        UnlockZipLbl.Text = Texts.offlineImport_UnlockLbl;

        mainStack.BackgroundColor = MVM.BackgroundColor;

    }

    private async void FileSelectBtn_Clicked(object sender, EventArgs e)
    {
        try
        {
            m_fileData = await FilePicker.PickAsync();

            if (m_fileData == null)
                return;

            // EndsWith here is case-sensitive, so "data.ZIP" is rejected and the selection is
            // cleared just like a non-archive file.
            if (!m_fileData.FileName.EndsWith(".zip"))
            {
                m_fileData = null;
                SelectedDBFileLbl.Text = Texts.import_noFile;
                return;
            }

            SelectedDBFileLbl.Text = m_fileData.FileName;
        }
        catch
        {

        }
    }

    private void DBImportBtn_Clicked(object sender, EventArgs e)
    {
        if (m_fileData == null)
            return;

        // The selection controls are hidden and the busy flag is set before Import starts; Import
        // is async void, so this handler returns without waiting for it.
        selectionStack.IsVisible = false;
        MVM.IsBusy = true;
        Import();
    }
    private async void Import()
    {
        var importer = new Importer(MVM);

        string str_filePath;
        // Files picked through the Android downloads provider get their path rebuilt from the
        // public Download folder plus the file name, instead of using the reported FullPath.
        if (m_fileData.FullPath.Contains("com.android.providers.downloads"))
        {
            str_filePath = System.IO.Path.Combine("/storage/emulated/0/Download/", m_fileData.FileName);
        }
        else
        {
            str_filePath = m_fileData.FullPath;
        }

        var str_fileName = str_filePath.Split('/', StringSplitOptions.None).Last();

        // checks + cleanup
        string basefolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        // The target folder is the file name without its extension, e.g. "sales.zip" gives
        // Library/Databases/sales, one level above MyDocuments.
        if (!Directory.Exists(System.IO.Path.Combine(basefolder, "..", "Library", "Databases", m_fileData.FileName.Substring(0, m_fileData.FileName.LastIndexOf('.')))))
        {
            Directory.CreateDirectory(System.IO.Path.Combine(basefolder, "..", "Library", "Databases", m_fileData.FileName.Substring(0, m_fileData.FileName.LastIndexOf('.'))));
        }

        string str_thisFolder = System.IO.Path.Combine(basefolder, "..", "Library", "Databases", m_fileData.FileName.Substring(0, m_fileData.FileName.LastIndexOf('.')));
        var folderName = new DirectoryInfo(str_thisFolder).Name;

        // A folder that already holds files means an earlier import. The user is asked only when
        // registered databases point at that folder; otherwise answer stays true and the files are
        // removed without a prompt.
        if (Directory.GetFiles(str_thisFolder).Length > 0)
        {
            var oldDatabases = MVM.databaseModel.databases.DbList.Where(x => x.Folder == folderName).ToList();
            string results = string.Empty;
            foreach (var db in oldDatabases)
            {
                results = results + db.Name + Environment.NewLine;
            }

            bool answer = true;
            if (!string.IsNullOrEmpty(results))
            {
                answer = await Application.Current.MainPage.DisplayAlert(Texts.alert_message, string.Format(Texts.creation_existingDB, results), Texts.alert_ok, Texts.alert_cancel);
            }

            if (answer)
            {
                await Task.Delay(10);
                var files = Directory.GetFiles(str_thisFolder);
                foreach (var file in files)
                {
                    System.IO.File.Delete(System.IO.Path.Combine(str_thisFolder, file));
                }

                var directories = Directory.GetDirectories(str_thisFolder);
                foreach (var directory in directories)
                {
                    Directory.Delete(System.IO.Path.Combine(str_thisFolder, directory), true);
                }

                // Registered entries for the old folder are dropped as well, so the model no
                // longer lists the deleted files.
                foreach (var db in oldDatabases)
                {
                    MVM.databaseModel.RemoveDatabase(db);
                }
            }
            else
            {
                // On cancel, the page returns to the selection state and nothing is imported.
                SelectedDBFileLbl.Text = Texts.import_noFile;
                MVM.IsBusy = false;
                selectionStack.IsVisible = true;
                m_fileData = null;
                return;
            }
        }


        var successful = await importer.ImportZip(str_filePath, str_fileName, true, true); //success

        if (!successful)
        {
            SelectedDBFileLbl.Text = Texts.import_noFile;
            MVM.IsBusy = false;
            selectionStack.IsVisible = true;
            m_fileData = null;
            return;
        }

        try
        {
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                // The page below this one is two from the end of the navigation stack; its list is
                // refreshed only if it is the selection page for this device type. With fewer than
                // two pages the index throws, the empty catch absorbs it, and no refresh happens.
                if (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 2] is TabletDatabaseSelectionPage page)
                {
                    page.RefreshItemsSource(false);
                }
            }
            else
            {
                if (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 2] is DatabaseSelectionPage page)
                {
                    page.RefreshItemsSource(false);
                }
            }
        }
        catch
        {
        }

        Settings.Current.b_DatabasesActiveOrExisting = true;
        MVM.IsBusy = false;

        // Databases whose Folder equals the archive name without extension are marked active
        // before OpenConnections, so the new ones are included when connections open.
        foreach (var db in MVM.databaseModel.databases.DbList)
        {
            if (db.Folder == str_fileName.Substring(0, str_fileName.LastIndexOf('.')))
                db.Active = true;
        }

        MVM.databaseModel.OpenConnections();
        MVM.CheckDBAvailability();

        // After a successful import, the unlock section is shown.
        unlockStack.IsVisible = true;

    }

    private async void UnlockZipBtn_Clicked(object sender, EventArgs e)
    {
        var zipGenerator = new AIO.Helpers.ActivationZip();
        // UnlockZipLbl is shown only after the activation archive has been generated.
        await zipGenerator.GenerateZip();
        UnlockZipLbl.IsVisible = true;
    }

    private void ResetBtn_Clicked(object sender, EventArgs e)
    {
        MVM.IsBusy = false;
        m_fileData = null;
        SelectedDBFileLbl.Text = Texts.import_noFile;
        unlockStack.IsVisible = false;
        selectionStack.IsVisible = true;
        UnlockZipLbl.IsVisible = false;
    }
}
