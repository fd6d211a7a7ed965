/*
 * Replaces data.png in the given folder with a fresh copy of the data.png asset bundled with the
 * app.
 */
using AIO_App.Helpers;
using Android.App;
using System.IO;

namespace AIO_App.Droid
{
    class CopyDefaultIcon_Android : ICopyDefaultIcon
    {
        /// <summary>
        /// Being async void, the method returns before the copy finishes, and callers cannot await
        /// it.
        /// </summary>
        public async void CopyDefaultIcon(string path)
        {
            string defaultIconPath = Path.Combine(path, "data.png");

            // The old file is removed first, because FileMode.CreateNew throws if the file already
            // exists.
            if (File.Exists(defaultIconPath))
            {
                File.Delete(defaultIconPath); 
            }

            using (Stream asset_Stream = Android.App.Application.Context.Assets.Open("data.png"))
            {
                using (FileStream fileStream = new FileStream(defaultIconPath, FileMode.CreateNew))
                {
                    await asset_Stream.CopyToAsync(fileStream);
                }
            }
        }
    }
}
