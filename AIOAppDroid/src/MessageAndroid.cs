using AIO_App.Helpers;
using Android.Widget;
using System.Linq;

namespace AIO_App.Droid
{
    class MessageAndroid : IMessage
    {
        const ToastLength SHORT = ToastLength.Short; //define two toast as short and long because it can diffrent from each other in the future.
        const ToastLength LONG = ToastLength.Long;

        /// <summary>
        /// Uses the application context, so a toast can be shown without an activity reference.
        /// </summary>
        public void LongAlert(string message) => Toast.MakeText(Android.App.Application.Context, message, LONG).Show();

        public void ShortAlert(string message) => Toast.MakeText(Android.App.Application.Context, message, SHORT).Show();
    }
}
