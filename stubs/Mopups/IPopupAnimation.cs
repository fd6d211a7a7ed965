// Stand-in for the Mopups package (not served by any registry here): the type of PopupPage.Animation.
// Nothing is drawn here, so no animation is ever played; the interface only types the property.
namespace Mopups.Interfaces;

public interface IPopupAnimation
{
}
