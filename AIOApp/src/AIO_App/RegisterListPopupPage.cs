using AIO_App.Helpers;
using AIO_App.Models;
using AIO_AppMaui.Resources;
using Mopups.Pages;
using Mopups.Services;

namespace AIO_App;

/// <summary>
/// The dictionary folders that need registration, one row each, with buttons that open the
/// online (RegisterPopupPage) and the offline (OfflineRegisterPopupPage) registration. Those
/// popups remove a registered row through RemoveUnlockDB.
/// </summary>
public class RegisterListPopupPage : PopupPage
{
    readonly StackLayout rows = new StackLayout();

    public RegisterListPopupPage(List<Database> dbs2Register, DatabaseModel dbModel, MainViewModel mvm)
    {
        BackgroundColor = Color.FromArgb("#80000000");

        foreach (Database db in dbs2Register)
        {
            // The dictionaries of one folder are registered together.
            List<string> names = dbModel.databases.DbList.Where(x => x.Folder == db.Folder).Select(x => x.Name).ToList();
            UnlockDB unlockDB = new UnlockDB { FolderName = db.Folder, NameOne = names[0], NameTwo = names.Count > 1 ? names[1] : "" };

            // At start-up this popup is created before the app's view model exists (mvm is null);
            // by the time a button is pressed, the app holds it.
            LinebreakButton onlineBtn = new LinebreakButton { Text = Texts.trial_activate, TextColor = Colors.White };
            onlineBtn.Clicked += (sender, e) => MopupService.Instance.PushAsync(new RegisterPopupPage(unlockDB, dbModel, mvm ?? Application.Current.BindingContext as MainViewModel));
            LinebreakButton offlineBtn = new LinebreakButton { Text = Texts.offlineRegister_ZIP, TextColor = Colors.White };
            offlineBtn.Clicked += (sender, e) => MopupService.Instance.PushAsync(new OfflineRegisterPopupPage(unlockDB, dbModel, mvm ?? Application.Current.BindingContext as MainViewModel));

            rows.Add(new StackLayout
            {
                BindingContext = unlockDB,
                Margin = new Thickness(5, 10, 5, 0),
                Children =
                {
                    new Label { Text = string.Join(", ", names), TextColor = Colors.Black, FontAttributes = FontAttributes.Bold },
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { onlineBtn, offlineBtn } }
                }
            });
        }

        Content = new StackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(50),
            Children =
            {
                new ScrollView
                {
                    BackgroundColor = Colors.White,
                    Content = new StackLayout
                    {
                        Padding = new Thickness(5),
                        Children =
                        {
                            new Label { Text = Texts.trial_listtitle, TextColor = Colors.Black },
                            new Label { Text = Texts.trial_listtitle2, TextColor = Colors.Black },
                            rows
                        }
                    }
                }
            }
        };
    }

    /// <summary>
    /// Removes the row of a registered folder; true when no row is left.
    /// </summary>
    public bool RemoveUnlockDB(UnlockDB unlockDB)
    {
        rows.Remove(rows.First(x => (x as BindableObject).BindingContext == unlockDB));
        return rows.Count == 0;
    }
}
