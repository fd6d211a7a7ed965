// Stand-in for Android.Content.ContentResolver: the handle through which system settings are read
// (Settings.Secure.GetString). It carries no state of its own here.
namespace Android.Content;

public class ContentResolver
{
}
