/*
 * Supplies the MIME filter that matches any kind of image.
 */
using AIO_App.Helpers;

namespace AIO_App.Droid
{
    class ImageType_Android : IImageType
    {
        public string Get()
        {
            return "image/*";
        }
    }
}
