// Stand-in for Android's clipboard behind MAUI Essentials' Clipboard: it holds the text in
// ANDROID_CLIPBOARD until the app puts other text there.
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace Android.Host;

sealed class AndroidClipboard : IClipboard
{
    bool set;
    string text;

    string Text => set ? text : Environment.GetEnvironmentVariable("ANDROID_CLIPBOARD");

    public bool HasText => !string.IsNullOrEmpty(Text);

    public event EventHandler<EventArgs> ClipboardContentChanged;

    public Task SetTextAsync(string value)
    {
        text = value;
        set = true;
        ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    public Task<string> GetTextAsync() => Task.FromResult(HasText ? Text : null);
}
