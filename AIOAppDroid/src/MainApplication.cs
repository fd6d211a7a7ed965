/*
 * Serves as the Android application object. MAUI calls CreateMauiApp on it, and the app is built
 * through MauiProgram.
 */
using Android.App;
using Android.Runtime;

using Microsoft.Maui;
using Microsoft.Maui.Hosting;
using _System   = System;

#pragma warning disable CA1416
namespace AIO_App.Droid
{
    [global::Android.App.Application]
    public class MainApplication : MauiApplication
    {
        /// <summary>
        /// The Android runtime uses this constructor to wrap the native application instance.
        /// </summary>
        public MainApplication(nint handle, JniHandleOwnership ownership)
            : base(handle, ownership) {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
