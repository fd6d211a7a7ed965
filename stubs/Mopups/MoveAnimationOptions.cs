// Stand-in for the Mopups package (not served by any registry here): where a popup moves in from / out to.
namespace Mopups.Enums;

public enum MoveAnimationOptions
{
    Center,
    Top,
    Bottom,
    Left,
    Right,
}
