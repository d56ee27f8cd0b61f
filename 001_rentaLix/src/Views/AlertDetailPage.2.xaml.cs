using Prism.Navigation;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    public partial class AlertDetailPage : ContentPage
    {
        void __InitComponentRuntime()
        {
            // Loading must come first, since FindByName only sees names the loaded layout created.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::rentaLix.Views.AlertDetailPage));
            ImageUrl = this.FindByName<global::Xamarin.Forms.Image>("ImageUrl");
            map = this.FindByName<global::Xamarin.Forms.GoogleMaps.Map>("map");
        }

        DataTemplate CreateDetailLabelTemplate()
        {
            // Builds a fresh label for every item; binding to "." shows the item itself as the
            // text.
            return new DataTemplate(() =>
            {
                var label = new Label();
                label.Style = FindStyle("MeadiumLabel");
                label.SetBinding(Label.TextProperty, ".");
                label.HorizontalTextAlignment = TextAlignment.Start;
                label.FontAttributes = FontAttributes.Bold;
                label.VerticalTextAlignment = TextAlignment.Start;
                return label;
            });
        }

        /// <summary>
        /// Looks in the page's own resources first, then the application's, so a page-level style
        /// with the same key wins. Returns null when neither holds the key or the entry is not a
        /// Style.
        /// </summary>
        Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var local))
                return local as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var shared))
                return shared as Style;
            return null;
        }
    }
}
