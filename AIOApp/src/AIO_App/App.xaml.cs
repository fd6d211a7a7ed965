using AIO_App.Models;

namespace AIO_App;

public partial class App : Application
{
    public App(Page? registerPopupPage = null)
    {
        MainViewModel vm = new MainViewModel(registerPopupPage);
        BindingContext = vm;
        NavigationPage navPage = new NavigationPage(new MainPage(vm)) {BarBackgroundColor = Color.FromArgb(AIO_AppMaui.Resources.colors.ToolBarColor), BarTextColor = Colors.White};
        MainPage = navPage;
        // Set after MainPage is assigned so the view model holds the live navigation page.
        vm.ThisNavPage = navPage; //save the navigationpage as a viewmodel property so it can be accessed from within viewmodel
        InitializeComponent();

        // The popup is shown only while unregistered and when a page was supplied; the cast
        // assumes that page is a PopupPage.
        if (!Helpers.Settings.Current.b_AppRegistered && registerPopupPage != null)
        {
            Mopups.Services.MopupService.Instance.PushAsync((registerPopupPage as Mopups.Pages.PopupPage)!);
        }

        // Listen for any pops ... only used to deselect the entry page contact (as its not a listview)..
        navPage.Popped += (sender, e) =>
        {
            // Exact type match: subclasses of EntryPage are not handled.
            if(e.Page.GetType() == typeof(EntryPage))
            {
                // Clearing SelectedItem lets the same row be tapped again; a ListView raises no
                // selection change for an item that is already selected. FindByName returns null
                // if the root page has no element named lv1.
                navPage.RootPage.FindByName<ListView>("lv1").SelectedItem = null; //Always clear the selected listview item when we navigaye away from page - othwewise we cant select it.
            }
            
        };


    }
   


    protected override void OnStart()
    {
        // Handle when your app starts
        Helpers.Settings.Current.b_FinishedLoading = true;
    }

    protected override void OnSleep()
    {
        // Handle when your app sleeps
    }

    protected override void OnResume()
    {
        // Handle when your app resumes
    }


}
