/*
 * Returns the absolute path of this app's own folder on external storage.
 */
using AIO_App.Helpers;
using Android.App;
using Java.Security.Cert;

namespace AIO_App.Droid
{
    class Documents_Android : IDocuments
    {
        public string Get() {

            return Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath;
        }
    }
}
