// Stand-in for Android's shared preferences behind MAUI Essentials' Preferences: each set of preferences
// is an XML file in the app's data folder ($HOME/shared_prefs/<name>.xml, beside the files folder, as
// /data/data/<app>/shared_prefs is on a device), written on every change, so settings survive a restart.
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Maui.Storage;

namespace Android.Host;

sealed class AndroidPreferences : IPreferences
{
    const string DefaultName = "app_preferences";
    static readonly object gate = new();

    static string FilePath(string sharedName)
    {
        return Path.Combine(AndroidFileSystem.DataFolder, "shared_prefs", (string.IsNullOrEmpty(sharedName) ? DefaultName : sharedName) + ".xml");
    }

    /// <summary>
    /// Each call reads the file from disk again, where Android's SharedPreferences keeps the map in
    /// memory after its first load; a missing file counts as an empty map.
    /// </summary>
    static XElement Load(string sharedName)
    {
        string path = FilePath(sharedName);
        return File.Exists(path) ? XElement.Load(path) : new XElement("map");
    }

    static void Save(string sharedName, XElement map)
    {
        string path = FilePath(sharedName);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // The file is written before Set, Remove or Clear returns, whereas MAUI's Android
        // Preferences calls Apply, which updates memory at once and writes the file in the
        // background.
        map.Save(path);
    }

    static XElement Find(XElement map, string key) =>
        map.Elements().FirstOrDefault(e => (string)e.Attribute("name") == key);

    public bool ContainsKey(string key, string sharedName = null)
    {
        lock (gate)
            return Find(Load(sharedName), key) != null;
    }

    public void Remove(string key, string sharedName = null)
    {
        lock (gate)
        {
            var map = Load(sharedName);
            Find(map, key)?.Remove();
            Save(sharedName, map);
        }
    }

    public void Clear(string sharedName = null)
    {
        lock (gate)
            Save(sharedName, new XElement("map"));
    }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        lock (gate)
        {
            var map = Load(sharedName);
            Find(map, key)?.Remove();
            // As on Android, setting null removes the key.
            if (value != null)
            {
                var (kind, text) = Encode(value);
                map.Add(new XElement(kind, new XAttribute("name", key), new XAttribute("value", text)));
            }
            Save(sharedName, map);
        }
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        XElement entry;
        lock (gate)
            entry = Find(Load(sharedName), key);
        if (entry == null)
            return defaultValue;
        try
        {
            return (T)Decode(typeof(T), (string)entry.Attribute("value"));
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
        {
            return defaultValue;
        }
    }

    static (string kind, string text) Encode(object value) => value switch
    {
        string s => ("string", s),
        bool b => ("boolean", b ? "true" : "false"),
        int i => ("int", i.ToString(CultureInfo.InvariantCulture)),
        long l => ("long", l.ToString(CultureInfo.InvariantCulture)),
        float f => ("float", f.ToString("R", CultureInfo.InvariantCulture)),
        double d => ("double", d.ToString("R", CultureInfo.InvariantCulture)),
        DateTime dt => ("long", dt.ToBinary().ToString(CultureInfo.InvariantCulture)),
        DateTimeOffset dto => ("string", dto.ToString("O", CultureInfo.InvariantCulture)),
        _ => throw new NotSupportedException($"Value of type {value.GetType().Name} is not supported."),
    };

    static object Decode(Type type, string text)
    {
        if (type == typeof(string)) return text;
        if (type == typeof(bool)) return bool.Parse(text);
        if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(long)) return long.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(double)) return double.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(DateTime)) return DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));
        if (type == typeof(DateTimeOffset)) return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
        throw new NotSupportedException($"Value of type {type.Name} is not supported.");
    }
}
