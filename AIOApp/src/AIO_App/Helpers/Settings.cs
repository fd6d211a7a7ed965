using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AIO_App.Helpers
{
    /// <summary>
    /// The app's settings. Every value except b_FinishedLoading is kept in the device's
    /// Preferences, so it survives a restart; the key is the property name.
    /// </summary>
    public class Settings : INotifyPropertyChanged
    {
        private static Settings current;
        public static Settings Current => current ??= new Settings();

        private Settings()
        {
        }

        /// <summary>
        /// The app's RSA private key as XML.
        /// </summary>
        public string str_PrivKey
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        /// <summary>
        /// The app's RSA public key as XML.
        /// </summary>
        public string str_PubKey
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        /// <summary>
        /// The device id, padded or cut to 20 characters.
        /// </summary>
        public string str_AndroidID
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        /// <summary>
        /// The last serial number typed into the registration popup.
        /// </summary>
        public string str_SerialInput
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        /// <summary>
        /// Flag file name of the source language filter; empty means no filter.
        /// </summary>
        public string str_SrcLangFilter
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        /// <summary>
        /// Flag file name of the target language filter; empty means no filter.
        /// </summary>
        public string str_TarLangFilter
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        public bool b_AppRegistered
        {
            get => Get(false);
            set => Set(value);
        }

        /// <summary>
        /// Search words must all occur (AND search).
        /// </summary>
        public bool b_SearchAnd
        {
            get => Get(false);
            set => Set(value);
        }

        /// <summary>
        /// Any of the search words may occur (OR search).
        /// </summary>
        public bool b_SearchOr
        {
            get => Get(false);
            set => Set(value);
        }

        /// <summary>
        /// At least one dictionary is open for searching.
        /// </summary>
        public bool b_DatabasesActiveOrExisting
        {
            get => Get(false);
            set => Set(value);
        }

        /// <summary>
        /// The dictionary list is filtered by str_SrcLangFilter and str_TarLangFilter.
        /// </summary>
        public bool b_LanguageFilter
        {
            get => Get(false);
            set => Set(value);
        }

        private bool b_finishedLoading;
        /// <summary>
        /// Start-up has finished, so searches may run. Kept in memory only: every start begins
        /// with false.
        /// </summary>
        public bool b_FinishedLoading
        {
            get => b_finishedLoading;
            set
            {
                if (b_finishedLoading == value)
                    return;
                b_finishedLoading = value;
                OnPropertyChanged();
            }
        }

        private static T Get<T>(T defaultValue, [CallerMemberName] string key = "")
        {
            return Preferences.Default.Get(key, defaultValue);
        }

        private void Set<T>(T value, [CallerMemberName] string key = "")
        {
            if (EqualityComparer<T>.Default.Equals(Get(default(T), key), value))
                return;

            Preferences.Default.Set(key, value);
            OnPropertyChanged(key);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
