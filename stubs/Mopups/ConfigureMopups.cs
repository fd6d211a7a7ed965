// Stand-in for the Mopups package (not served by any registry here): the app builder's hook.
// The popup service needs no set-up here (MopupService.Instance is ready), so it only hands the
// builder back; calling it more than once is harmless.
namespace Mopups.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
}
