/*
 * Drives registration of a shop download through the UI. The dictionary is downloaded with a
 * licence prefix and the registration list appears. Each test then opens one row's popup and
 * either enters a serial or picks an activation zip. Every refusal is checked by the printed toast
 * or alert and by AssertStillInactive. Environment variables steer the device side:
 * ANDROID_SAVE_DIR names the folder for saved files, and ANDROID_PICK names the zip to pick.
 */
using System.IO.Compression;
using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Jaldevia.LicenseCryptLib;
using Xunit;

namespace AIO_App.Tests;

// Online and offline registration of a downloaded dictionary whose licence needs it. No
// serial or activation file here passes the checks: the licence-server stand-in refuses, the SOAP
// address is unreachable, and the activation files are wrong.
public class RegistrationTests
{
    /// <summary>
    /// Downloads English-German Basic (folder EN_DE_Basic) from the shop with a licence that needs
    /// registration under the code prefix; the registration list comes up.
    /// </summary>
    static (MainViewModel Mvm, RegisterListPopupPage List) DownloadNeedingRegistration(string prefix)
    {
        var mvm = ShopTests.StartIn("en-US");
        // The prefix becomes the dictionary's licence text, and that makes the download need
        // registration; ShopTests passes Active instead and gets an active dictionary.
        TestData.MakeZip(ShopTests.DownloadDir, "EN_DE_Basic", new TestData.Dict("EnDe", "English-German Basic", "en.gif", "de.gif", prefix, ("house", "<b>Haus</b>")));
        ShopTests.Download("English-German Basic");
        // The download ends in the background, so the list is waited for rather than expected at
        // once.
        TestApp.WaitFor(() => TestApp.Popups.LastOrDefault() is RegisterListPopupPage, "the registration list");
        // The cast holds because the wait above ends only once the top popup is a
        // RegisterListPopupPage.
        return (mvm, (RegisterListPopupPage)TestApp.Popups[^1]);
    }

    /// <summary>Taps the row's button with the text, which opens the popup of type T.</summary>
    static T OpenFromRow<T>(RegisterListPopupPage list, string buttonText) where T : Page
    {
        // First throws if no button in the list shows the text, so the row must offer it.
        list.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == buttonText).SendClicked();
        TestApp.Settle();
        return Assert.IsType<T>(TestApp.Popups[^1]);
    }

    static void EnterAndRegister(RegisterPopupPage page, string serial)
    {
        var entry = page.FindByName<Entry>("SerialEntry");
        entry.Text = serial;
        // Completed is raised as the keyboard's return key would raise it, before the Register
        // button is tapped.
        entry.SendCompleted();
        TestApp.Tap(page, "RegisterButton");
    }

    static void AssertStillInactive(MainViewModel mvm)
    {
        // DbList holds the one downloaded dictionary, so Assert.All checks that it is off. No
        // SQLite connection may be open, and the registration list must still be showing.
        Assert.All(mvm.databaseModel.databases.DbList, d => Assert.False(d.Active));
        Assert.Empty(mvm.databaseModel.SQLiteConnections);
        Assert.Contains(TestApp.Popups, p => p is RegisterListPopupPage);
    }

    [Fact]
    public void ADownloadNeedingRegistrationListsItAndBuyOpensItsShopLink()
    {
        var (mvm, list) = DownloadNeedingRegistration("DEEN25");
        Assert.False(mvm.databaseModel.databases.DbList.Single().Active);

        var register = OpenFromRow<RegisterPopupPage>(list, Texts.trial_activate);
        TestApp.Tap(register, "BuyButton");
        Assert.Contains("OPEN https://shop.example/en_de_basic", TestApp.Printed);
    }

    [Fact]
    public void AnEmptySerialGivesTheEmptyToast()
    {
        var (mvm, list) = DownloadNeedingRegistration("DEEN25");
        EnterAndRegister(OpenFromRow<RegisterPopupPage>(list, Texts.trial_activate), "");
        Assert.Contains("TOAST: " + Texts.error_empty, TestApp.Printed);
        AssertStillInactive(mvm);
    }

    [Fact]
    public void ASerialWithAnotherPrefixGivesTheSerialStartToast()
    {
        var (mvm, list) = DownloadNeedingRegistration("DEEN25");
        // The serial starts with ENFR25 while the dictionary expects DEEN25, so the toast fills
        // error_serialstart with the expected prefix.
        EnterAndRegister(OpenFromRow<RegisterPopupPage>(list, Texts.trial_activate), "ENFR25-AB3CD-EF4GH-JK5LM-NP6QR");
        Assert.Contains("TOAST: " + string.Format(Texts.error_serialstart, "DEEN25"), TestApp.Printed);
        AssertStillInactive(mvm);
    }

    [Fact]
    public void ANewStyleSerialIsRefusedByTheLicenceServer()
    {
        Assert.NotNull(Environment.GetEnvironmentVariable("LICENSE_SERVER_URL"));
        var (mvm, list) = DownloadNeedingRegistration("DEEN25");
        string body = "-AB3CD-EF4GH-JK5LM-NP6";
        // The serial is first shown to pass the library's own checksum check, so the later refusal
        // comes from the licence server and not from a malformed serial.
        Assert.True(new LicenseCryptImpl().CheckSerialNumber("DEEN25" + body + TestData.Checksum(body)));

        EnterAndRegister(OpenFromRow<RegisterPopupPage>(list, Texts.trial_activate), "DEEN25" + body + TestData.Checksum(body));
        Assert.Contains("ALERT " + Texts.alert_error + ": " + Texts.error_generic, TestApp.Printed);
        AssertStillInactive(mvm);
    }

    [Fact]
    public void AnOldStyleSerialFailsAtTheSoapAddress()
    {
        // Only the prefix differs from the new-style test, DEEN instead of DEEN25, and the result
        // is the same generic alert.
        var (mvm, list) = DownloadNeedingRegistration("DEEN");
        EnterAndRegister(OpenFromRow<RegisterPopupPage>(list, Texts.trial_activate), "DEEN-AB3CD-EF4GH-JK5LM-NP6QR");
        Assert.Contains("ALERT " + Texts.alert_error + ": " + Texts.error_generic, TestApp.Printed);
        AssertStillInactive(mvm);
    }

    /// <summary>
    /// Writes each given name and text as an entry of activation.zip in a new temp folder and
    /// returns the zip's path.
    /// </summary>
    static string Zip(params (string Name, string Text)[] files)
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory("aio-act-").FullName, "activation.zip");
        // The using declaration disposes the archive when the method returns, which writes the zip
        // out before the caller reads the path.
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        // Each entry's writer is disposed before the next CreateEntry, because an archive in
        // Create mode allows only one open entry stream at a time.
        foreach (var (name, text) in files)
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                writer.Write(text);
        return path;
    }

    [Fact]
    public void TheUnlockZipHoldsThePublicKeyAndDeviceIdAndIsSaved()
    {
        var (mvm, list) = DownloadNeedingRegistration("DEEN25");
        string saveDir = Directory.CreateTempSubdirectory("aio-save-").FullName;
        // The saved zip is expected in this folder, and the save is reported by a printed SAVED
        // line.
        Environment.SetEnvironmentVariable("ANDROID_SAVE_DIR", saveDir);

        // Tapping UnlockZipButton writes pubkey.xml and hw.txt into Library/Activation and zips
        // them as UnlockZip.zip.
        TestApp.Tap(OpenFromRow<OfflineRegisterPopupPage>(list, Texts.offlineRegister_ZIP), "UnlockZipButton");
        string activation = Path.Combine(TestApp.Library, "Activation");
        Assert.Equal(Settings.Current.str_PubKey.Trim(), File.ReadAllText(Path.Combine(activation, "pubkey.xml")).Trim());
        Assert.Equal(Settings.Current.str_AndroidID, File.ReadAllText(Path.Combine(activation, "hw.txt")).Trim());
        // Entry names are sorted before the comparison, so the order inside the archive does not
        // matter.
        using (var zip = ZipFile.OpenRead(Path.Combine(activation, "UnlockZip.zip")))
            Assert.Equal(new[] { "hw.txt", "pubkey.xml" }, zip.Entries.Select(e => e.Name).Order());
        Assert.Contains("SAVED " + Path.Combine(saveDir, "UnlockZip.zip"), TestApp.Printed);

        // The offline import tab's button makes the same file.
        File.Delete(Path.Combine(saveDir, "UnlockZip.zip"));
        // ImportPage's parent is the ImportTabbedPage, whose single OfflineImportPage child holds
        // the second button.
        var offlineImport = ((ImportTabbedPage)TestData.ImportPage(mvm).Parent).Children.OfType<OfflineImportPage>().Single();
        TestApp.Tap(offlineImport, "UnlockZipBtn");
        Assert.True(File.Exists(Path.Combine(saveDir, "UnlockZip.zip")));
        Assert.True(offlineImport.FindByName<Label>("UnlockZipLbl").IsVisible);
    }

    [Fact]
    public void AnActivationZipWithoutPreAndHwIsRefused()
    {
        var (mvm, list) = DownloadNeedingRegistration("DEEN25");
        var popup = OpenFromRow<OfflineRegisterPopupPage>(list, Texts.offlineRegister_ZIP);
        // The zip holds neither pre.txt nor hw.txt, so the unlock step fails with
        // offlineRegister_ZipError.
        Environment.SetEnvironmentVariable("ANDROID_PICK", Zip(("readme.txt", "no activation")));
        TestApp.Tap(popup, "UploadButton");
        TestApp.Tap(popup, "UnlockButton");
        Assert.Contains("ALERT " + Texts.alert_error + ": " + Texts.offlineRegister_ZipError, TestApp.Printed);
        AssertStillInactive(mvm);
    }

    [Fact]
    public void AnActivationZipForAnotherKeyIsRefused()
    {
        var (mvm, list) = DownloadNeedingRegistration("DEEN25");
        var popup = OpenFromRow<OfflineRegisterPopupPage>(list, Texts.offlineRegister_ZIP);
        var other = new LicenseCryptImpl();
        other.GenerateClientKeys(out string otherPub, out _);
        other.ImportParameters(otherPub);
        // Both expected entries are there, but they are encrypted with a freshly made public key
        // and not the app's, so the check fails with offlineRegister_Hw. ImportParameters comes
        // first because Encrypt throws without it.
        Environment.SetEnvironmentVariable("ANDROID_PICK", Zip(("pre.txt", other.Encrypt("DEEN25")), ("hw.txt", other.Encrypt(Settings.Current.str_AndroidID))));
        TestApp.Tap(popup, "UploadButton");
        TestApp.Tap(popup, "UnlockButton");
        Assert.Contains("ALERT " + Texts.alert_error + ": " + Texts.offlineRegister_Hw, TestApp.Printed);
        AssertStillInactive(mvm);
    }
}
