// Stands in for Sharpnado.MaterialFrame (written from rentaLix's XAML and code): a Frame with a
// material theme and a light-theme background colour. No blur or shadow is drawn.
using Xamarin.Forms;

namespace Sharpnado.MaterialFrame
{
    public class MaterialFrame : Frame
    {
        public enum Theme { Acrylic, Dark, Light }

        public static readonly BindableProperty LightThemeBackgroundColorProperty = BindableProperty.Create(
            nameof(LightThemeBackgroundColor), typeof(Color), typeof(MaterialFrame), Color.Default);

        public Theme MaterialTheme { get; set; }

        public Color LightThemeBackgroundColor
        {
            get => (Color)GetValue(LightThemeBackgroundColorProperty);
            set => SetValue(LightThemeBackgroundColorProperty, value);
        }
    }
}
