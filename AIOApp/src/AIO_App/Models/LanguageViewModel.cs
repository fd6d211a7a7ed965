/*
 * Holds the language choices for a language picker. The constructor splits two semicolon-separated
 * strings into parallel Language entries, each with a name and a path. It then sets the selected
 * source and target values, which default to "other.gif", through SetProperty so that bindings are
 * notified.
 */
using CommunityToolkit.Maui.Core.Views;

namespace AIO_App.Models;

public class LanguageViewModel : BaseViewModel
{
    private string? ms_selectedSrcLang;
    private string? ms_selectedTarLang;
    public string? s_selectedSrcLang
    {
        get => ms_selectedSrcLang;
        set => SetProperty(ref ms_selectedSrcLang, value);
    }
    public string? s_selectedTarLang
    {
        get => ms_selectedTarLang;
        set => SetProperty(ref ms_selectedTarLang, value);
    }

    public List<Language> LanguageList = new();

    public LanguageViewModel(string s_langs, string s_paths, string s_srcLang = "other.gif", string s_tarLang = "other.gif") 
    {
        // The i-th name is paired with the i-th path, so the paths string needs at least as many
        // parts as the names string. For example, "en;de" with "en.gif;de.gif" gives two entries.
        string[] langs = s_langs.Split(';');
        string[] paths = s_paths.Split(';');
        for (int i = 0; i < langs.Length; i++)
        {
            LanguageList.Add(new Language(langs[i], paths[i]));
        }

        s_selectedSrcLang = s_srcLang;
        s_selectedTarLang = s_tarLang;
    }
}
public class Language
{
    private string? ms_path, ms_lang;

    public string? s_path { 
        get => ms_path;
        set => ms_path = value;
    }
    public string? s_lang
    {
        get => ms_lang;
        set => ms_lang = value;
    }

    public Language(string lang, string path)
    {
        ms_lang = lang;
        ms_path = path;
    }
}
