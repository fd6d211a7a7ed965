// Stand-in for MAUI's Android font-size service (Device.GetNamedSize): the named text sizes of
// Android's default theme (TextAppearance Small/Medium/Large = 14/18/22 sp).
using Microsoft.Maui.Controls.Internals;

namespace Android.Host;

#pragma warning disable CS0612, CS0618 // NamedSize is obsolete, but Device.GetNamedSize still asks for it
sealed class AndroidFontNamedSizes : IFontNamedSizeService
{
    /// <summary>
    /// These sizes are fixed numbers, where MAUI's Android service reads them from the running
    /// app's theme; Micro below works out to 14 - (18 - 14) = 10.
    /// </summary>
    const double Small = 14, Medium = 18, Large = 22, Button = 14, EditText = 18;

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Default when typeof(Microsoft.Maui.Controls.Button).IsAssignableFrom(targetElementType) => Button,
        NamedSize.Default when typeof(Label).IsAssignableFrom(targetElementType) => Small,
        NamedSize.Default when typeof(Editor).IsAssignableFrom(targetElementType) || typeof(Entry).IsAssignableFrom(targetElementType) => EditText,
        NamedSize.Default => Medium,
        NamedSize.Micro => Math.Max(1, Small - (Medium - Small)),
        NamedSize.Small => Small,
        NamedSize.Medium => Medium,
        NamedSize.Large => Large,
        NamedSize.Body => 16,
        NamedSize.Caption => 12,
        NamedSize.Header => 14,
        NamedSize.Subtitle => 16,
        NamedSize.Title => 24,
        _ => throw new ArgumentOutOfRangeException(nameof(size)),
    };
}
