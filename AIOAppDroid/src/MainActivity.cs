/*
 * Acts as the launcher activity. On creation it asks for storage-write permission and brings a
 * stored device identifier up to date. The Android ID is forced to exactly 20 characters. When
 * that value differs from the saved one, the new value is saved and the app is marked as not
 * registered. The lifecycle and permission overrides only call their base versions.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;

using Microsoft.Maui;
using _System   = System;
using Microsoft.Maui.ApplicationModel;

namespace AIO_App.Droid
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, Label = "@string/app_name_short", Icon = "@mipmap/icon", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : MauiAppCompatActivity
    {
        NotificationClickedBroadcastReceiver _receiverNotificationClicked;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The request is started but not awaited, so OnCreate carries on before the user
            // answers.
            Permissions.RequestAsync<Permissions.StorageWrite>();

            string deviceId = Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
            
            // Short IDs are padded on the right with '0'. For example, a 16-character ID gets four
            // zeros. Longer IDs are cut to their first 20 characters below.
            if (deviceId.Length < 20)
            {
                int count = 20 - deviceId.Length;
                    
                for (int i = 0; i < count; i++)
                    deviceId += "0";
            }

            if (deviceId.Length > 20)
                deviceId = deviceId.Substring(0, 20);

            // Any change to the normalized ID clears the registration flag.
            if (Helpers.Settings.Current.str_AndroidID != deviceId)
            {
                Helpers.Settings.Current.str_AndroidID = deviceId;
                Helpers.Settings.Current.b_AppRegistered = false;
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }
    }
}
