/*
 * Turns a local folder path into a file URL that ends with a slash.
 */
using AIO_App.Helpers;
using Java.Lang;

namespace AIO_App.Droid
{
    public class BaseUrlImpressum_Android : IBaseUrlImpressum
    {
        public string Get(string dbPath)
        {
            return "file:///" + dbPath + "/";
        }
    }
}
