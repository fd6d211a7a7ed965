using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace AIO_App.Helpers
{
    /// <summary>
    /// Root of the shop list ShopDB.xml: &lt;ShopDBs&gt;&lt;shopDBs&gt;&lt;ShopDB&gt;…&lt;/ShopDB&gt;&lt;/shopDBs&gt;&lt;/ShopDBs&gt;.
    /// </summary>
    public class ShopDBs
    {
        public List<ShopDB> shopDBs { get; set; }
    }

    /// <summary>
    /// One dictionary offered in the shop.
    /// </summary>
    public class ShopDB : INotifyPropertyChanged
    {
        /// <summary>
        /// Store product id.
        /// </summary>
        public string ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Language of the shop entry, "DE" or "EN".
        /// </summary>
        public string Lang { get; set; }

        /// <summary>
        /// Download URL; its last segment, without extension, is the dictionary's folder.
        /// </summary>
        public string DLlink { get; set; }

        /// <summary>
        /// Info page, relative to the base URL of IBaseUrl.
        /// </summary>
        public string Info { get; set; }

        /// <summary>
        /// Image shown in the list.
        /// </summary>
        public string Img { get; set; }

        /// <summary>
        /// Language pair, shown under the name.
        /// </summary>
        public string LangPair { get; set; }

        private Color backColor;
        [XmlIgnore]
        public Color BackColor
        {
            get => backColor;
            set
            {
                backColor = value;
                OnPropertyChanged();
            }
        }

        private Color txtColor;
        [XmlIgnore]
        public Color TxtColor
        {
            get => txtColor;
            set
            {
                txtColor = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
