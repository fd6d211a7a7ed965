/*
 * Checks helper code on its own: CSV rows and encoding detection through CsvFileReader, the XML
 * form of the dictionary settings, Crypto's string encryption, RemoveAccents and the resource
 * texts. ReadAll writes the bytes to a temporary file, lets CsvFileReader.GetEncoding choose the
 * encoding from that file, then reads every row with that encoding. Only the RemoveAccents test
 * starts the app, since RemoveAccents is reached through its database model.
 */
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using AIO_App.Helpers;
using Xunit;

namespace AIO_App.Tests;

// The helpers' rules that need no started app.
public class HelpersTests
{
    static List<List<string>> ReadAll(byte[] bytes, char separator, out Encoding encoding)
    {
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, bytes);
        encoding = CsvFileReader.GetEncoding(path);
        var rows = new List<List<string>>();
        using var reader = new CsvFileReader(File.OpenRead(path), encoding);
        var row = new CsvRow();
        // The same CsvRow is passed to every ReadRow call, so each row is copied into a new list
        // before the next read.
        while (reader.ReadRow(row, separator))
            rows.Add([.. row]);
        return rows;
    }

    [Fact]
    public void CsvRowsKeepQuotedSeparatorsQuotesAndLineBreaks()
    {
        // Row one quotes a field that holds the separator, and row two quotes a field with doubled
        // quotes and a line break; those fields lose their outer quotes and "" becomes one quote.
        // Row three's quotes are inside an unquoted field and stay as written.
        string csv = "Haus;\"<b>house</b>; home\"\n\"Zitat\";\"say \"\"hi\"\"\nnow\"\n<a href=\"x\">k</a>;t\n";
        var rows = ReadAll(new UTF8Encoding(false).GetBytes(csv), ';', out _);
        Assert.Equal(3, rows.Count);
        Assert.Equal(new[] { "Haus", "<b>house</b>; home" }, rows[0]);
        Assert.Equal(new[] { "Zitat", "say \"hi\"\nnow" }, rows[1]);
        Assert.Equal(new[] { "<a href=\"x\">k</a>", "t" }, rows[2]);
    }

    [Fact]
    public void CsvEncodingIsDetected()
    {
        // ß is the only non-ASCII letter, so it is what tells the three forms apart: UTF-16 with
        // its byte order mark, Latin-1 without one, and UTF-8 without one.
        string text = "Straße,street\n";
        ReadAll(Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(text)).ToArray(), ',', out var utf16);
        Assert.Equal(Encoding.Unicode.WebName, utf16.WebName);
        var latin = ReadAll(Encoding.Latin1.GetBytes(text), ',', out var latin1);
        Assert.Equal(Encoding.Latin1.WebName, latin1.WebName);
        Assert.Equal("Straße", latin[0][0]);
        var utf8 = ReadAll(new UTF8Encoding(false).GetBytes(text), ',', out var plain);
        Assert.Equal(Encoding.UTF8.WebName, plain.WebName);
        Assert.Equal("Straße", utf8[0][0]);
    }

    [Fact]
    public void SettingsXmlIsWrittenAndReadBack()
    {
        var dbs = new Databases { DbList = new List<Database> {
            new Database("de.gif", "en.gif", "Basis", "Deutsch-Englisch", "icon.png", "style", "DE_EN", true, false, true, "lic", "req", false) } };
        var serializer = new XmlSerializer(typeof(Databases));
        var writer = new StringWriter();
        serializer.Serialize(writer, dbs);
        string xml = writer.ToString();
        Assert.Contains("<DbList>", xml);
        Assert.Contains("<Folder>DE_EN</Folder>", xml);
        // IconPath is left out of the XML, yet after reading it is built from Folder and Icon as
        // icon/DE_EN/icon.png.
        Assert.DoesNotContain("IconPath", xml);

        var db = ((Databases)serializer.Deserialize(new StringReader(xml))).DbList.Single();
        Assert.Equal(("de.gif", "en.gif", "Basis", "Deutsch-Englisch", "icon.png", "style", "DE_EN"), (db.SourceLan, db.TargetLan, db.DB, db.Name, db.Icon, db.CSS, db.Folder));
        Assert.True(db.Active && db.AlterationEnabled && !db.Encrypted);
        Assert.Equal(("lic", "req"), (db.LicenseInfo, db.ActivationReq));
        Assert.Equal(Path.Combine("icon", "DE_EN", "icon.png"), db.IconPath);
    }

    [Fact]
    public void CryptoRoundTripsAndRefusesAWrongKey()
    {
        string cipher = Crypto.Encrypt("Basis∑Active", "CRYPTO_KEY_PLACEHOLDER");
        Assert.DoesNotContain("Basis", cipher);
        Assert.Equal("Basis∑Active", Crypto.Decrypt(cipher, "CRYPTO_KEY_PLACEHOLDER"));
        // A different key must throw CryptographicException rather than give back other text.
        Assert.Throws<CryptographicException>(() => Crypto.Decrypt(cipher, "another key"));
    }

    [Fact]
    public void RemoveAccentsFoldsAccentsLigaturesDigitsAndHyphens()
    {
        var model = TestApp.Start().databaseModel;
        // Worked example: Œ becomes OE, the hyphen goes with no space left, ß becomes SS, the
        // digits 12 vanish while the spaces on both sides stay, and é and ł become E and L.
        Assert.Equal("OEUVRESTRASSE  EL", model.RemoveAccents("Œuvre-Straße 12 éł"));
    }

    [Fact]
    public void TheResourcesGiveTheirTexts()
    {
        // Every static string property of Texts is read with GetValue(null); its name is the
        // failure message, so an empty text is named.
        foreach (var property in typeof(AIO_AppMaui.Resources.Texts).GetProperties().Where(p => p.PropertyType == typeof(string)))
            Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
        Assert.Equal("#00AE4D", AIO_AppMaui.Resources.colors.ToolBarColor);
        // Flags pair with languages (at most the 11 rows of the language pages); links with dictionary folders.
        var languages = AIO_AppMaui.Resources.values.Languages.Split(';');
        Assert.InRange(languages.Length, 1, 11);
        Assert.Equal(languages.Length, AIO_AppMaui.Resources.values.Paths.Split(';').Length);
        Assert.Equal(AIO_AppMaui.Resources.values.Dicts.Split(';').Length, AIO_AppMaui.Resources.values.Links.Split(';').Length);
    }
}
