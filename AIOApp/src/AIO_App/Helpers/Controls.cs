namespace AIO_App.Helpers
{
    /// <summary>
    /// The main page's search bar (a marker type; the handler mapping in MainPage tints it).
    /// </summary>
    public class MySearchBar : SearchBar
    {
    }

    /// <summary>
    /// A WebView that is given file access by the handler mapping in EntryPage and
    /// ImpressumPopupPage, so that local images and stylesheets load.
    /// </summary>
    public class MyWebView : WebView
    {
    }

    /// <summary>
    /// A button whose text wraps onto several lines.
    /// </summary>
    public class LinebreakButton : Button
    {
        public LinebreakButton()
        {
            LineBreakMode = LineBreakMode.WordWrap;
        }
    }

    /// <summary>
    /// The list popups' layout: a box in the middle of the dimmed screen, its title above its
    /// content.
    /// </summary>
    public static class PopupBox
    {
        public static View Create(string title, View content, Color background, Color text) => new StackLayout
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(50),
            Children =
            {
                new StackLayout
                {
                    BackgroundColor = background,
                    Children =
                    {
                        new Label { Text = title, TextColor = text, FontSize = 20, HorizontalTextAlignment = TextAlignment.Center },
                        content
                    }
                }
            }
        };
    }
}
