/*
 * Drives the popup that activates a locked database folder with a serial number typed by the user.
 * The constructor decrypts the folder's license info to get the serial prefix, and the entry
 * handlers color the input red or black against that prefix plus 24 characters. On activation the
 * prefix's trailing two digits choose between a local-crypto activation and a SOAP request to a
 * license server. On success every database entry of the folder is marked active and saved, open
 * pages are refreshed, and the popup stack is closed.
 */
using AIO_App.Helpers;
using AIO_App.Models;
using Jaldevia.LicenseCryptLib;
using AIO_AppMaui.Resources;
using Mopups.Services;
using System.Net;
using System.Security;
using System.Xml;

namespace AIO_App;

public partial class RegisterPopupPage
{
    #region --Member--

    /// <summary>
    /// Prefix every serial for this folder must start with (case-insensitive); it is also the start
    /// of the entry's placeholder.
    /// </summary>
    private string str_CodePrefix;
    UnlockDB unlockDB;
    DatabaseModel databaseModel;
    MainViewModel MVM;
    #endregion

    #region --Constructor--

    public RegisterPopupPage(UnlockDB _unlockDB, DatabaseModel _databaseModel, MainViewModel mvm)
    {
        InitializeComponent();
        MVM = mvm;

        unlockDB = _unlockDB;
        databaseModel = _databaseModel;

        // Uses the first database entry whose Folder matches, so at least one must exist; the
        // decrypted license info is split on '∑' and its second part becomes the serial prefix.
        var serial = Crypto.Decrypt(databaseModel.databases.DbList.Where(x => x.Folder == _unlockDB.FolderName).First().LicenseInfo, "CRYPTO_KEY_PLACEHOLDER").Split('∑');

        str_CodePrefix = serial[1];
        SerialEntry.Text = string.Empty;

        // Same check as SerialEntry_TextChanged; a valid serial is the prefix plus 24 characters,
        // e.g. prefix "AB25" gives 28.
        if (!SerialEntry.Text.StartsWith(str_CodePrefix, StringComparison.InvariantCultureIgnoreCase) ||
            SerialEntry.Text.Length != 24 + str_CodePrefix.Length)
        {
            SerialEntry.TextColor = Colors.Red;
        }
        else
        {
            SerialEntry.TextColor = Colors.Black;
        }

        RegisterLabel.Text = Texts.trial_title;
        EntryLabel.Text = Texts.trial_entry;
        BuyButton.Text = Texts.trial_buy;
        RegisterButton.Text = Texts.trial_activate;

        // The "-xxxxx" group repeated four times is exactly the 24 characters the length check
        // expects after the prefix.
        SerialEntry.Placeholder = str_CodePrefix + "-xxxxx-xxxxx-xxxxx-xxxxx";

        // The client is static, so this base address is shared by all instances of the page.
        client.BaseAddress = new Uri(LicenseCryptOperations.ServerAddress);
    }
    #endregion

    #region -- Overrides --

    /// <summary>
    /// The lifecycle overrides below only forward to the base popup behavior.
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

    protected override bool OnBackButtonPressed()
    {
        return base.OnBackButtonPressed();
    }

    protected override bool OnBackgroundClicked()
    {
        return base.OnBackgroundClicked();
    }

    #endregion

    #region --Event Handlers--

    void BuyButton_Clicked(object sender, EventArgs e)
    {
        // Links and Dicts are parallel ';'-separated lists: the folder's position in Dicts picks
        // the URL at the same position in Links, e.g. Dicts "a;b;c" with folder "b" gives index 1.
        var urls = values.Links.Split(';');

        var index = Array.IndexOf(values.Dicts.Split(';'), unlockDB.FolderName);
        // Folders not in the list fall back to a general shop page.
        if (index == -1)
        {
            Browser.Default.OpenAsync(new Uri("https://dictionary-shop.example/woerterbuecher/"));
            return;
        }

        Browser.Default.OpenAsync(new Uri(urls[index]));

    }

    void RegisterButton_Clicked(object sender, EventArgs e)
    {
        // Checks run in order: empty input, then wrong prefix; the full length is not enforced
        // here, only colored.
        if (SerialEntry.Text.Length == 0)
        {
            DependencyService.Get<IMessage>().ShortAlert(Texts.error_empty);
            return;
        }

        if (!SerialEntry.Text.StartsWith(str_CodePrefix, StringComparison.InvariantCultureIgnoreCase))
        {
            DependencyService.Get<IMessage>().ShortAlert(String.Format(Texts.error_serialstart, str_CodePrefix));
            return;
        }

        // NewRegistration failures are reported here, while OldRegistration shows its own alerts,
        // so its failure just returns.
        if (CheckForNewSerialnumber(SerialEntry.Text))
        {
            if (!NewRegistration(SerialEntry.Text))
            {
                Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.error_generic, "OK");
                return;
            }
        }
        else
        {
            if (!OldRegistration(SerialEntry.Text))
                return;
        }


        // Every entry sharing the folder is activated, not just the one that supplied the prefix;
        // the settings are saved before connections are rebuilt from them.
        foreach (var db in databaseModel.databases.DbList.Where(x => x.Folder == unlockDB.FolderName))
        {
            db.ActivationReq = Crypto.Encrypt(db.DB + "∑false", "CRYPTO_KEY_PLACEHOLDER");
            db.Active = true;
        }
        databaseModel.SerializeSettings();

        databaseModel.UpdateConnections();

        // Only refreshes the selection page when it is on top of the navigation stack.
        if (Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1] is DatabaseSelectionPage databaseSelectionPage)
        {
            databaseSelectionPage.RefreshItemsSource(false);
        }
        Settings.Current.b_DatabasesActiveOrExisting = true;

        Application.Current.MainPage.DisplayAlert(Texts.alert_success, 
            string.Format(Texts.activation_success, unlockDB.NameOne + ", " + unlockDB.NameTwo), Texts.alert_ok);

        MVM.CheckDBAvailability();

        // Expects the popup directly beneath this one to be the list popup; if removing this
        // database leaves it with nothing, both popups close, otherwise only this one does.
        if ((MopupService.Instance.PopupStack[MopupService.Instance.PopupStack.Count - 2] as RegisterListPopupPage).RemoveUnlockDB(unlockDB))
        {
            MopupService.Instance.PopAllAsync();
        }
        else
            MopupService.Instance.PopAsync();

    }

    private static HttpClient client = new HttpClient();

    /// <summary>
    /// The serial and user name are XML-escaped before being placed in the body; the other customer
    /// fields are sent empty, and the language is the two-letter ISO code of the UI culture.
    /// </summary>
    private static XmlDocument CreateSoapEnvelope(string serial)
    {
        var soapEnvelopDocument = new XmlDocument();
        var strSoapMessage = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soapenc=\"http://schemas.xmlsoap.org/soap/encoding/\">";
            strSoapMessage += "<soap:Body soap:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">";
                strSoapMessage += "<snp:getKey xmlns:snp=\"http://tempuri.org/de.jaldevia.license.KeyCreator\">";
                    strSoapMessage += "<hardwareKey>" + Settings.Current.str_AndroidID + "</hardwareKey>";
                    strSoapMessage += "<serialNumberString>" + SecurityElement.Escape(serial) + "</serialNumberString>";
                    strSoapMessage += "<customer><customerNr></customerNr><address>";
                        strSoapMessage += "<firstName></firstName>";
                        strSoapMessage += "<lastName>" + SecurityElement.Escape(System.Environment.UserName) + "</lastName>";
                        strSoapMessage += "<street></street><postalCode></postalCode><city></city><country></country></address>";
                        strSoapMessage += "<language>" + System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + "</language>";
                        strSoapMessage += "<company></company>";
                        strSoapMessage += "<department></department><phoneNumber></phoneNumber><faxNumber></faxNumber><email></email>";
                        strSoapMessage += "<mailReceiver>false</mailReceiver></customer></snp:getKey></soap:Body></soap:Envelope>";

        soapEnvelopDocument.LoadXml(strSoapMessage);

        return soapEnvelopDocument;
    }

    /// <summary>
    /// Builds a POST request carrying the SOAP action header and a UTF-8 XML content type; nothing
    /// is sent until the body is written.
    /// </summary>
    private static HttpWebRequest CreateWebRequest(string url, string action)
    {
        var webRequest = (HttpWebRequest)WebRequest.Create(url);
        webRequest.Headers.Add("getKey", url);
        webRequest.Headers.Add("SOAPAction", action);
        webRequest.ContentType = "text/xml;charset=\"utf-8\"";
        webRequest.Method = "POST";
        return webRequest;
    }

    private static void InsertSoapEnvelopeIntoWebRequest(XmlDocument soapEnvelopeXml, HttpWebRequest webRequest)
    {
        // Opening the request stream starts the connection, so network failures surface here and
        // are caught by OldRegistration.
        using (var stream = webRequest.GetRequestStream())
        {
            soapEnvelopeXml.Save(stream);
        }
    }

    void SerialEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The raw text is saved on every keystroke, even when it is invalid.
        Settings.Current.str_SerialInput = (sender as Entry).Text;

        if (!SerialEntry.Text.StartsWith(str_CodePrefix, StringComparison.InvariantCultureIgnoreCase) ||
            SerialEntry.Text.Length != 24 + str_CodePrefix.Length)
        {
            SerialEntry.TextColor = Colors.Red;
            return;
        }
        SerialEntry.TextColor = Colors.Black;
    }

    /// <summary>
    /// Resets the color on focus so an earlier red mark does not persist while editing.
    /// </summary>
    void SerialEntry_Focused(object sender, FocusEventArgs e) => (sender as Entry).TextColor = Colors.Black;

    void SerialEntry_Completed(object sender, EventArgs e)
    {
        Settings.Current.str_SerialInput = (sender as Entry).Text;

        if (!SerialEntry.Text.StartsWith(str_CodePrefix, StringComparison.InvariantCultureIgnoreCase) ||
            SerialEntry.Text.Length != 24 + str_CodePrefix.Length)
        {
            SerialEntry.TextColor = Colors.Red;
            return;
        }
        SerialEntry.TextColor = Colors.Black;
    }
    #endregion
    #region --Functions--

    /// <summary>
    /// Sends the SOAP request synchronously and returns true only when the reply names no exception
    /// or error; every failure shows an alert before returning false.
    /// </summary>
    private bool OldRegistration(string serialnumber)
    {
        var url = "http://license-server.example/license/KeyCreator";
        var action = "http://tempuri.org/de.jaldevia.license.KeyCreator";

        var soapEnv = CreateSoapEnvelope(serialnumber);
        var webRequest = CreateWebRequest(url, action);

        try
        {
            InsertSoapEnvelopeIntoWebRequest(soapEnv, webRequest);
        }
        catch (Exception)
        {
            Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.error_generic + Environment.NewLine + Texts.error_2ndConnection, "OK");
            return false;
        }

        string response;
        Int32 xmlIndex;

        try
        {
            using (var str = new StreamReader(webRequest.GetResponse().GetResponseStream()))
            {
                response = str.ReadToEnd();
            }
        }
        catch (WebException)
        {
            Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.error_generic, Texts.alert_ok);
            return false;
        }
        if (response == null)
        {
            Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.error_generic, Texts.alert_ok);
            return false;
        }

        xmlIndex = -1;
        // When a "<Result" tag appears after the start of the reply, only its inner text is kept;
        // otherwise the whole reply is scanned below.
        if ((xmlIndex = response.IndexOf("<Result")) > 0)
        {
            response = response.Substring(xmlIndex);
            response = response.Substring(response.IndexOf(">") + 1);
            response = response.Substring(0, response.IndexOf("</Result"));
        }

        // Exception text is hidden behind the generic message, while error text is shown with its
        // "Error: " or "Fehler: " prefix removed.
        if (response.Contains("exception") || response.Contains("Exception"))
        {
            Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.error_generic, Texts.alert_ok);
            return false;
        }
        else if (response.Contains("Error") || response.Contains("Fehler"))
        {
            response = response.Replace("Error: ", "");
            response = response.Replace("Fehler: ", "");
            Application.Current.MainPage.DisplayAlert(Texts.alert_error, Texts.error_generic + Environment.NewLine + response, Texts.alert_ok);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads the two characters before the first '-', e.g. "AB25-…" yields 25, which is above 24
    /// and selects the new scheme. The serial needs a '-' and at least two characters before it;
    /// non-numeric digits leave TryParse at 0, choosing the old scheme.
    /// </summary>
    private bool CheckForNewSerialnumber(string serialnumber)
    {
        string serial = serialnumber.Substring(0, serialnumber.IndexOf('-'));
        Int32.TryParse(serial.Substring(serial.Length - 2), out int result);

        if (result > 24)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A serial that fails the local format check is rejected before any key is read.
    /// </summary>
    private bool NewRegistration(string serialnumber)
    {
        var licenseCrypt = new LicenseCryptImpl();

        if (!licenseCrypt.CheckSerialNumber(serialnumber))
        {
            return false;
        }

        // Reads a public key from a platform-provided stream.
        var sr = new StreamReader(DependencyService.Get<IPubKeyStream>().Get());

        var str_PubKey = sr.ReadToEnd();

        sr.Close();

        // A second instance holds the imported key and encrypts the device ID joined to the
        // serial; the first sends it with the stored key pair and a mobile customer record, and
        // its result becomes the method's result.
        var licenseCrypt2 = new LicenseCryptImpl();

        licenseCrypt2.ImportParameters(str_PubKey);

        string content = Settings.Current.str_AndroidID + serialnumber;

        return licenseCrypt.SendActivation(licenseCrypt2.Encrypt(content), Settings.Current.str_PubKey, new CustomerForInsert(null, "MOBILE", "USER", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, RoleType.mobile), Settings.Current.str_PrivKey);
    }
    #endregion

}
