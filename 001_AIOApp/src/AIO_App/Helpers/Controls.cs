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
}
