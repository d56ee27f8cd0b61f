// Stands in for Rg.Plugins.Popup's animation types (written from rentaLix's popup XAML, which sets
// PopupPage.Animation to a ScaleAnimation). The phone draws no frames: the values are only kept.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Animations
{
    using Rg.Plugins.Popup.Enums;

    public abstract class BaseAnimation
    {
        public int DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
    }

    public class ScaleAnimation : BaseAnimation
    {
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}
