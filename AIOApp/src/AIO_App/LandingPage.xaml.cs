/*
 * Code-behind for the landing page, whose constructor only loads its XAML layout.
 */
namespace AIO_App;

public partial class LandingPage : ContentPage

{

    public LandingPage()
    {
        InitializeComponent();
    }

    private void AddBTN_Clicked(object sender, EventArgs e)
    {
    }

    private void StoreBTN_Clicked(object sender, EventArgs e)
    {

    }
}
