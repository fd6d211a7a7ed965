using System.Globalization;

namespace AIO_App.Helpers
{
    /// <summary>
    /// true becomes false and false becomes true.
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
    }

    /// <summary>
    /// A download's progress in percent (0 to 100) as label text, e.g. 42 becomes "42 %".
    /// </summary>
    public class DownloadProgressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value + " %";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
