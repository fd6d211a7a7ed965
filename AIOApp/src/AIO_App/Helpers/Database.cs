using System.ComponentModel;
using System.Xml.Serialization;

namespace AIO_App.Helpers
{
    /// <summary>
    /// Root of settings.xml (the app's list in Library/Databases and the one in every dictionary
    /// package).
    /// </summary>
    public class Databases
    {
        public List<Database> DbList { get; set; }
    }

    /// <summary>
    /// One dictionary's entry in settings.xml. Its files are Library/Databases/&lt;Folder&gt;/&lt;DB&gt;.db
    /// and .html, Library/img/css/&lt;Folder&gt;/&lt;CSS&gt;.css and Library/img/icon/&lt;Folder&gt;/&lt;Icon&gt;.
    /// </summary>
    public class Database : INotifyPropertyChanged
    {
        /// <summary>
        /// For XmlSerializer.
        /// </summary>
        public Database()
        {
        }

        /// <param name="unusedFlag">Passed by the CSV import (false); nothing reads it.</param>
        public Database(string sourceLan, string targetLan, string db, string name, string icon, string css, string folder,
                        bool active, bool encrypted, bool alterationEnabled, string licenseInfo, string activationReq, bool unusedFlag)
        {
            SourceLan = sourceLan;
            TargetLan = targetLan;
            DB = db;
            Name = name;
            Icon = icon;
            CSS = css;
            Folder = folder;
            Active = active;
            Encrypted = encrypted;
            AlterationEnabled = alterationEnabled;
            LicenseInfo = licenseInfo;
            ActivationReq = activationReq;
        }

        /// <summary>
        /// Flag file name of the source language (an entry of values.Paths).
        /// </summary>
        public string SourceLan { get; set; }

        /// <summary>
        /// Flag file name of the target language (an entry of values.Paths).
        /// </summary>
        public string TargetLan { get; set; }

        /// <summary>
        /// Display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Base name of the .db and .html files.
        /// </summary>
        public string DB { get; set; }

        /// <summary>
        /// Folder under Library/Databases and under Library/img/css and Library/img/icon.
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// Icon file name.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Base name of the stylesheet; empty when there is none.
        /// </summary>
        public string CSS { get; set; }

        private bool active;
        public bool Active
        {
            get => active;
            set
            {
                if (active == value)
                    return;
                active = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Active)));
            }
        }

        /// <summary>
        /// The entry texts (uEnt.t) are encrypted with Crypto.
        /// </summary>
        public bool Encrypted { get; set; }

        public bool AlterationEnabled { get; set; }

        /// <summary>
        /// Encrypted "&lt;DB or Name&gt;∑&lt;licence&gt;", taken from the database's uAct row.
        /// </summary>
        public string LicenseInfo { get; set; }

        /// <summary>
        /// Encrypted "&lt;DB&gt;∑true|false"; true means the dictionary must be registered first.
        /// </summary>
        public string ActivationReq { get; set; }

        /// <summary>
        /// Icon path relative to the HTML base folder Library/img/; data.png (the default icon
        /// that the CSV import copies) when no icon is set.
        /// </summary>
        [XmlIgnore]
        public string IconPath => Path.Combine("icon", Folder, string.IsNullOrEmpty(Icon) ? "data.png" : Icon);

        /// <summary>
        /// Absolute icon path, for an Image.
        /// </summary>
        [XmlIgnore]
        public string FullIconPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "img", IconPath);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A copy of every value, without the original's PropertyChanged subscribers.
        /// </summary>
        public Database Clone()
        {
            var clone = (Database)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }
    }
}
