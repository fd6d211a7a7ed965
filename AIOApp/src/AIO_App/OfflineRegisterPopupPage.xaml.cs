/*
 * Lets the user activate a locked database offline. The constructor reads a code prefix from that
 * database's stored license info, and the upload handler keeps a picked .zip file. The unlock
 * handler then opens the zip, decrypts its pre.txt and hw.txt entries with the private key from
 * Settings, and compares them with the prefix and the stored Android ID. Only when both match are
 * the folder's databases marked active and saved, and the connections, selection page and popup
 * stack updated. The unlock handler does nothing until an upload has set m_fileData, and a
 * separate button awaits ActivationZip.GenerateZip.
 */
using ICSharpCode.SharpZipLib.Zip;
using AIO;
using AIO.Helpers;
using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Microsoft.Maui.Controls.Internals;

namespace AIO_App;

public partial class OfflineRegisterPopupPage
{
    private MainViewModel MVM;
    private DatabaseModel dbModel;
    private UnlockDB unlockDB;
    /// <summary>
    /// Holds the picked zip, or null when nothing valid was chosen; UnlockButton_Clicked returns at
    /// once while it is null.
    /// </summary>
    private FileResult m_fileData;
    /// <summary>
    /// Holds the second '∑'-separated field of the decrypted license info, which is compared with
    /// the prefix decrypted from pre.txt.
    /// </summary>
    string str_CodePrefix;

    public OfflineRegisterPopupPage(UnlockDB _unlockDB, DatabaseModel _databaseModel, MainViewModel mvm)
    {
        InitializeComponent();

        MVM = mvm;
        dbModel = _databaseModel;
        unlockDB = _unlockDB;

        // First throws if no database in DbList has this folder, and info[1] needs the decrypted
        // text to contain at least one '∑'; for example "a∑b∑c" gives the prefix "b".
        string[] info = Crypto
            .Decrypt(dbModel.databases.DbList
                .Where(x => x.Folder == _unlockDB.FolderName)
                .First()
                .LicenseInfo, "CRYPTO_KEY_PLACEHOLDER")
            .Split('∑');
        str_CodePrefix = info[1];

        FileLabel.Text = Texts.import_noFile;
        UnlockZipButton.Text = Texts.offlineImport_Unlock;
        UnlockButton.Text = Texts.offlineRegister_Activate;

        RegisterLabel.Text = Texts.trial_title;
        UploadButton.Text = Texts.offlineRegister_ZIP;
    }

    async void UploadButton_Clicked(object sender, EventArgs e)
    {
        m_fileData = await FilePicker.PickAsync();
        if (m_fileData == null)
        {
            return;
        }
        // EndsWith here is case-sensitive, so a file ending in ".ZIP" is rejected and the label
        // goes back to the no-file text.
        if (!m_fileData.FileName.EndsWith(".zip"))
        {
            m_fileData = null;
            FileLabel.Text = Texts.import_noFile;
            return;
        }
        FileLabel.Text = m_fileData.FileName;
    }

    async void UnlockZipButton_Clicked(object sender, EventArgs e)
    {
        var gen = new ActivationZip();
        await gen.GenerateZip();
    }

    void UnlockButton_Clicked(object sender, EventArgs e)
    {
        // Check if data is valid
        if (m_fileData == null)
        {
            return;
        }

        // Read zip file
        string str_DecryptedPrefix = string.Empty;
        string str_DecryptedAndroidID = string.Empty;
        // Only entries named exactly pre.txt and hw.txt are read and all others are ignored; if a
        // name appears twice, the later entry's text replaces the earlier one.
        using (ZipFile zip = new ZipFile(File.OpenRead(m_fileData.FullPath)))
        {
            foreach (ZipEntry entry in zip)
            {
                if (entry.IsFile)
                {
                    if (entry.Name == "pre.txt")
                    {
                        using (StreamReader s = new StreamReader(zip.GetInputStream(entry)))
                        {
                            str_DecryptedPrefix = s.ReadToEnd();
                            continue;
                        }
                    }
                    else if (entry.Name == "hw.txt")
                    {
                        using (StreamReader s = new StreamReader(zip.GetInputStream(entry)))
                        {
                            str_DecryptedAndroidID = s.ReadToEnd();
                        }
                    }
                }
            }
        }

        // A missing or empty entry stops the process here, before any decryption is tried.
        if (string.IsNullOrEmpty(str_DecryptedPrefix) || string.IsNullOrEmpty(str_DecryptedAndroidID))
        {
            Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.offlineRegister_ZipError, Texts.alert_ok);
            return;
        }
        
        // Compare read prefix and android id with settings
        try
        {
            // Any exception from importing the key or decrypting either value shows the same
            // hardware error that a mismatched Android ID shows further down.
            var encrypter = new Jaldevia.LicenseCryptLib.LicenseCryptImpl();
            encrypter.ImportParameters(Settings.Current.str_PrivKey);
            str_DecryptedPrefix = encrypter.Decrypt(str_DecryptedPrefix);
            str_DecryptedAndroidID = encrypter.Decrypt(str_DecryptedAndroidID);
        }
        catch
        {
            Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.offlineRegister_Hw, Texts.alert_ok);
            return;
        }
        
        // The prefix check runs before the Android ID check, so a zip wrong in both reports only
        // the prefix error.
        if (str_CodePrefix != str_DecryptedPrefix)
        {
            Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.offlineRegister_Pre, Texts.alert_ok);
            return;
        }

        if (str_DecryptedAndroidID != Settings.Current.str_AndroidID)
        {
            Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.offlineRegister_Hw, Texts.alert_ok);
            return;
        }

        // Set databases as active
        foreach (Database x in dbModel.databases.DbList.Where(x => x.Folder == unlockDB.FolderName))
        {
            // Every database with this folder is activated, not only the one the constructor read.
            // ActivationReq is rebuilt as the encrypted DB value joined with "∑false".
            x.ActivationReq = Crypto.Encrypt(x.DB + "∑false", "CRYPTO_KEY_PLACEHOLDER");
            x.Active = true;
        }

        // Update and refresh
        dbModel.SerializeSettings();
        dbModel.UpdateConnections();

        // The item refresh runs only when the top page of the navigation stack is a
        // DatabaseSelectionPage; otherwise it is skipped.
        var nav = Application.Current.MainPage.Navigation.NavigationStack[
            Application.Current.MainPage.Navigation.NavigationStack.Count - 1] as DatabaseSelectionPage;
        if (nav != null)
        {
            (Application
                .Current
                .MainPage
                .Navigation
                .NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1] as DatabaseSelectionPage)
                .RefreshItemsSource(false);
        }

        Settings.Current.b_DatabasesActiveOrExisting = true;
        Application.Current.MainPage.DisplayAlert(Texts.alert_success, string.Format(Texts.activation_success, unlockDB.NameOne + ", " + unlockDB.NameTwo), Texts.alert_ok);

        MVM.CheckDBAvailability();

        // Check remove from UI, close all popups if last db was removed
        var list = Mopups.Services.MopupService.Instance.PopupStack[Mopups.Services.MopupService.Instance.PopupStack.Count - 2] as RegisterListPopupPage;
        // The popup just below this one in the Mopups stack is taken as the RegisterListPopupPage.
        // When RemoveUnlockDB returns true every popup is closed; otherwise only this one is.
        if (list.RemoveUnlockDB(unlockDB))
        {
            Mopups.Services.MopupService.Instance.PopAllAsync(true);
            return;
        }
        else
        {
            Mopups.Services.MopupService.Instance.PopAsync(true);
        }
    }

    /// <summary>
    /// This and each following override only call the base implementation and add no behaviour of
    /// their own.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    protected override void OnAppearingAnimationBegin()
    {
        base.OnAppearingAnimationBegin();
    }

    protected override void OnAppearingAnimationEnd()
    {
        base.OnAppearingAnimationEnd();
    }

    protected override void OnDisappearingAnimationBegin()
    {
        base.OnDisappearingAnimationBegin();
    }

    protected override void OnDisappearingAnimationEnd()
    {
        base.OnDisappearingAnimationEnd();
    }

    protected override Task OnAppearingAnimationBeginAsync()
    {
        return base.OnAppearingAnimationBeginAsync();
    }

    protected override Task OnAppearingAnimationEndAsync()
    {
        return base.OnAppearingAnimationEndAsync();
    }

    protected override Task OnDisappearingAnimationBeginAsync()
    {
        return base.OnDisappearingAnimationBeginAsync();
    }

    protected override Task OnDisappearingAnimationEndAsync()
    {
        return base.OnDisappearingAnimationEndAsync();
    }

    /// <summary>
    /// Returning the base result leaves back-button handling unchanged for this popup.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return base.OnBackButtonPressed();
    }

    protected override bool OnBackgroundClicked()
    {
        return base.OnBackgroundClicked();
    }
}
