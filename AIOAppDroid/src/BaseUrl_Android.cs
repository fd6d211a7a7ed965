/*
 * Gives the file URL of the folder holding the app's bundled Android assets.
 */
using AIO_App.Helpers;
using Android.App;

namespace AIO_App.Droid
{
    public class BaseUrl_Android : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
