// Stand-in for Android.Widget.Toast: the short message Android shows at the bottom of the screen.
// There is no screen, so Show() prints the line `TOAST: text` on standard output.
using Android.Content;

namespace Android.Widget;

public enum ToastLength
{
    Short = 0,
    Long = 1,
}

public class Toast
{
    readonly string text;

    Toast(string text, ToastLength duration)
    {
        this.text = text;
        Duration = duration;
    }

    public ToastLength Duration { get; }

    public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

    public void Show() => Console.WriteLine("TOAST: " + text);
}
