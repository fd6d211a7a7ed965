namespace AIO_App
{
    [Microsoft.Maui.Controls.Xaml.XamlCompilation(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)][Microsoft.Maui.Controls.Xaml.XamlFilePath( "TabletDatabaseSelectionPage.xaml")]
    public partial class TabletDatabaseSelectionPage : Microsoft.Maui.Controls.ContentPage
    {
        private sealed partial class ds
        {
        }
    }
}
