// Stand-in for the Android manifest attributes of Android.App ([Application], [Activity]). On Android the
// build turns them into AndroidManifest.xml entries; here they only record what the app declares.
using Android.Content.PM;

namespace Android.App;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class ApplicationAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class ActivityAttribute : Attribute
{
    public string Theme { get; set; }

    public bool MainLauncher { get; set; }

    public string Label { get; set; }

    public string Icon { get; set; }

    public ConfigChanges ConfigurationChanges { get; set; }
}
