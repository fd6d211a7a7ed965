/*
 * Registers the shared App as the MAUI application, adds the Community Toolkit and configures
 * Mopups, returning the same builder for chaining.
 */
using CommunityToolkit.Maui;
using Mopups.Hosting;

namespace AIO_App
{
    public static class MauiProgramExtensions
    {
        public static MauiAppBuilder UseSharedMauiApp(this MauiAppBuilder builder)
        {
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit();

            builder.ConfigureMopups();

            return builder;
        }
    }
}
