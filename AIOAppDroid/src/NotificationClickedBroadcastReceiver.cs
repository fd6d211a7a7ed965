/*
 * Defines a broadcast receiver whose OnReceive does nothing with the intents it gets.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace AIO_App.Droid
{
    public class NotificationClickedBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
        }
    }
}
