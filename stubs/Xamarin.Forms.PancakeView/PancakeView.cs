// Stands in for Xamarin.Forms.PancakeView (written from rentaLix's XAML): a ContentView with
// per-corner rounding, used as the coloured header of popups. Nothing is drawn.
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public CornerRadius CornerRadius { get; set; }
    }
}
