// Stand-in for the CommunityToolkit.Maui package (not served by any registry here): the app builder's hook.
// The stand-in's parts (FileSaver.Default, EventToCommandBehavior) need no set-up, so it only hands the
// builder back; calling it more than once is harmless.
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
