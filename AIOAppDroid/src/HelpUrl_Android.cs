/*
 * Chooses the help URL from the text resources, with one URL for tablets and another for every
 * other device type.
 */
using AIO_App.Helpers;
using AIO_AppMaui.Resources;
using Microsoft.Maui.Devices;

namespace AIO_App.Droid
{
    public class HelpUrl_Android : IHelpUrl
    {
        public string Get() {

            if (Microsoft.Maui.Devices.DeviceInfo.Idiom == DeviceIdiom.Tablet)
                return Texts.help_url_droidtablet;

            return Texts.help_url_droidphone;
        }
    }
}
