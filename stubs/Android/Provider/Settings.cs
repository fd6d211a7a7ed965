// Stand-in for Android.Provider.Settings.Secure: the device's secure settings. Only the device id
// (Settings.Secure.AndroidId) is known: it is the environment variable ANDROID_ID, or a fixed
// 16-hex-digit id (the length of a real Android id) when that is not set.
using Android.Content;

namespace Android.Provider;

public class Settings
{
    public class Secure
    {
        public const string AndroidId = "android_id";

        internal const string DefaultAndroidId = "5e3a9c1f7d20b846";

        public static string GetString(ContentResolver resolver, string name)
        {
            if (name != AndroidId)
                return null;
            string id = Environment.GetEnvironmentVariable("ANDROID_ID");
            return string.IsNullOrEmpty(id) ? DefaultAndroidId : id;
        }
    }
}
