/*
 * Hosts the shop, import and offline import pages as tabs, all sharing one MainViewModel instance.
 */
using AIO_App.Models;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;


namespace AIO_App;

public partial class ImportTabbedPage : Microsoft.Maui.Controls.TabbedPage
{
	MainViewModel MVM;
	public ImportTabbedPage(MainViewModel mvm)
	{
        MVM = mvm;  

        InitializeComponent();

        // This Android-specific setting moves the tab bar to the bottom and only takes effect on
        // Android.
        On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);

        // Tabs appear in the order they are added.
        Children.Add(new ShopPage(MVM));
        Children.Add(new ImportPage(MVM));
        Children.Add(new OfflineImportPage(MVM));
        
        BarBackgroundColor = Color.FromArgb("#751742");
        BarTextColor = Colors.White;

    }
}
