/*
 * Builds the MAUI app. It applies the shared app setup and the Community Toolkit, binds each
 * shared helper interface to its Android class, and sets up Mopups popups. Code that asks
 * DependencyService for one of these interfaces then gets the Android version.
 */
using CommunityToolkit.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;
using Mopups.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Mopups.Services;
using AIO_App.Helpers;

namespace AIO_App.Droid
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseSharedMauiApp().UseMauiCommunityToolkit();

            // By default, DependencyService creates the registered class on the first request and
            // returns that same instance afterwards.
            DependencyService.Register<IShopStream, ShopStream_Android>();

            DependencyService.Register<IBaseUrl, BaseUrl_Android>();
            DependencyService.Register<IBaseUrlImpressum, BaseUrlImpressum_Android>();
            DependencyService.Register<ICopyDefaultIcon, CopyDefaultIcon_Android>();
            DependencyService.Register<IDocuments, Documents_Android>();
            DependencyService.Register<IDownloadDB, DownloadDB_Android>();
            DependencyService.Register<IHelpUrl, HelpUrl_Android>();
            DependencyService.Register<IImageType, ImageType_Android>();
            DependencyService.Register<IMessage, MessageAndroid>();
            DependencyService.Register<IPubKeyStream, PubKeyStream_Android>();

            builder.ConfigureMopups();

            // The popup service is also added to the dependency injection container as a
            // singleton, so pages and view models can receive it through their constructors.
            builder.Services.AddSingleton(MopupService.Instance);

            return builder.Build();
        }
    }
}
