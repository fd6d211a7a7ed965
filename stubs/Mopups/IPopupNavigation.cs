// Stand-in for the Mopups package (not served by any registry here): the popup navigation service's interface.
using Mopups.Pages;

namespace Mopups.Interfaces;

public interface IPopupNavigation
{
    /// <summary>The popups shown, bottom first; the last one is on top.</summary>
    IReadOnlyList<PopupPage> PopupStack { get; }

    Task PushAsync(PopupPage page, bool animate = true);

    Task PopAsync(bool animate = true);

    Task PopAllAsync(bool animate = true);
}
