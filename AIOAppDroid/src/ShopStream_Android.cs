/*
 * Opens the bundled ShopDB.xml asset as a stream, which the caller must dispose.
 */
using AIO_App.Helpers;
using Android.App;
using System.IO;

namespace AIO_App.Droid
{
    public class ShopStream_Android : IShopStream
    {
        public Stream Get()
        {
            return Android.App.Application.Context.Assets.Open("ShopDB.xml");
        }
    }
}
