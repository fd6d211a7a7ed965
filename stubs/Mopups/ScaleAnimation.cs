// Stand-in for the Mopups package (not served by any registry here): the popup animation the XAML sets.
// It only holds its settings: nothing is drawn here, so it is never played.
using Mopups.Enums;
using Mopups.Interfaces;

namespace Mopups.Animations;

public class ScaleAnimation : IPopupAnimation
{
    public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;
    public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;
    public double ScaleIn { get; set; } = 0.8;
    public double ScaleOut { get; set; } = 0.8;
    public uint DurationIn { get; set; } = 200;
    public uint DurationOut { get; set; } = 200;
    public Easing EasingIn { get; set; } = Easing.Linear;
    public Easing EasingOut { get; set; } = Easing.Linear;
    public bool HasBackgroundAnimation { get; set; } = true;
}
