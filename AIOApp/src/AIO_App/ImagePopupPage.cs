using Mopups.Pages;

namespace AIO_App;

/// <summary>
/// Shows an image of an entry, given relative to Library/img/ (the entries' HTML base).
/// </summary>
public class ImagePopupPage : PopupPage
{
    public ImagePopupPage(string imageRelativePath)
    {
        BackgroundColor = Color.FromArgb("#80000000");
        Content = new Image
        {
            Source = ImageSource.FromFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "img", imageRelativePath)),
            Margin = new Thickness(25)
        };
    }
}
