using System.ComponentModel;
using System.Runtime.CompilerServices;
using AIO_App.Helpers;

namespace AIO_App.Models
{
    /// <summary>
    /// Base of the view models: property change notification and access to the app's settings.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The persisted settings, so that pages can bind {Binding Settings} against a view model.
        /// </summary>
        public Settings Settings => Settings.Current;

        /// <summary>
        /// Stores the value and raises PropertyChanged; an equal value changes nothing.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
