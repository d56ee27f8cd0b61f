/*
 * Builds, in code, the visual tree for one row of the alert list on a partial page class, using
 * the page's `list` for command bindings. The row nests a themed SwipeView, a padded Grid, a
 * bordered Frame and an acrylic MaterialFrame around a vertical stack of three rows: name, icon
 * and date; alert type and status readings; and a selection checkbox. Most text, colours and
 * visibility come from bindings to properties of the row's alert item, so the item type must
 * expose those property names. Styles, colours and fonts are read from application resources by
 * key as the tree is built.
 */
using rentaLix.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    public partial class AlertListPage : ContentPage
    {
        /// <summary>
        /// Builds one alert row for the list. Every binding without an explicit source resolves
        /// against the row's alert item, while the delete and tap commands take the page's
        /// list as their source to reach the page's view model.
        /// </summary>
        private object CreateAlertItemView()
        {
            var swipeView = new SwipeView();
            // The swipe background follows the system theme: the resource named Light is used in
            // light mode and Dark in dark mode. Each `Application.Current.Resources[...]` lookup
            // in this method throws if its key is missing, and each cast throws if the stored
            // value has another type.
            swipeView.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)Application.Current.Resources["Light"], (Color)Application.Current.Resources["Dark"]);

            var item = new SwipeItem();
            // ProvideValue is called directly with a null service provider, outside XAML, and the
            // string it returns becomes the swipe item's text.
            item.Text = (string)new TranslateExtension { Text = "Delete" }.ProvideValue(null);
            item.BackgroundColor = Color.White;
            item.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteCommand", source: list));
            // Binding to "." passes the row's own alert item to DeleteCommand, so the command
            // knows which alert to remove.
            item.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            // The icon's FontFamily is cast to OnPlatform<string> because the MaterialFontFamily
            // resource holds a per-platform value rather than a plain string.
            item.IconImageSource = new FontImageSource()
            {
                Glyph = "\uF5E8",
                Size = 40,
                Color = Color.Red,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"]
            };
            var leftItems = new SwipeItems();
            leftItems.Add(item);
            // The delete action is revealed by swiping from the left edge toward the right.
            swipeView.LeftItems = leftItems;

            Label content = new Label()
            {
                Style = (Style)Application.Current.Resources["LargLabel"],
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start
            };
            // The friendly name is the first and leftmost element of the top row.
            content.SetBinding(Label.TextProperty, "FriendlyName");

            StackLayout stkOne = new StackLayout();
            stkOne.Spacing = 20;
            stkOne.Children.Add(content);
            stkOne.Orientation = StackOrientation.Horizontal;

            Label contentIcon = new Label()
            {
                Text = "\uF100",
                FontSize = 20,
                TextColor = Color.Gray,
                Style = (Style)Application.Current.Resources["IconLabel"],
                HorizontalOptions = LayoutOptions.Start
            };
            // The small icon after the name is shown or hidden from the item's image_id property.
            contentIcon.SetBinding(VisualElement.IsVisibleProperty, "image_id");
            stkOne.Children.Add(contentIcon);

            Label contentExtra = new Label()
            {
                Style = (Style)Application.Current.Resources["MeadiumLabel"],
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            // EndAndExpand lets this label take the spare width of the top row, pushing the device
            // date to the right edge.
            contentExtra.SetBinding(Label.TextProperty, "strDeviceDate");
            stkOne.Children.Add(contentExtra);

            // The fixed 20 by 20 size keeps the alert type icon aligned with the 18-point icon
            // labels elsewhere in the details row.
            Image alertTypeImage = new Image { HeightRequest = 20, WidthRequest = 20, VerticalOptions = LayoutOptions.End };
            alertTypeImage.SetBinding(Image.SourceProperty, "AlertTypeIcon");

            Label alertTypeLabel = new Label
            {
                Style = (Style)Application.Current.Resources["MeadiumLabel"],
                VerticalOptions = LayoutOptions.End
            };
            alertTypeLabel.SetBinding(Label.TextProperty, "AlertType");

            // FillAndExpand makes the alert type group absorb the free width of the details row,
            // which pushes the GPS, temperature, battery, signal and escalation items to the
            // right.
            StackLayout stkTwo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    alertTypeImage,
                    alertTypeLabel
                }
            };

            Label gpsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.SkyBlue,
                FontSize = 18,
                Style = (Style)Application.Current.Resources["IconLabel"]
            };
            gpsLabel.SetBinding(Label.TextProperty, "GpsIcon");
            // The GPS label has its own visibility flag, IsGpsIcon, separate from the
            // IsDetailAvailable flag that the other status items use.
            gpsLabel.SetBinding(VisualElement.IsVisibleProperty, "IsGpsIcon");

            Label temperatureIcon = new Label
            {
                FontSize = 18,
                Style = (Style)Application.Current.Resources["IconLabel"],
                VerticalOptions = LayoutOptions.End
            };
            temperatureIcon.SetBinding(Label.TextProperty, "TemperaturIcon");
            // Both the icon glyph and its colour come from the item, so the item decides how to
            // present the current temperature.
            temperatureIcon.SetBinding(Label.TextColorProperty, "TemperaturIconColor");

            Label temperatureLabel = new Label
            {
                Style = (Style)Application.Current.Resources["SmallLabel"],
                VerticalOptions = LayoutOptions.End
            };
            temperatureLabel.SetBinding(Label.TextProperty, "DisplayDegC");

            StackLayout stkTemperature = new StackLayout
            {
                Spacing = 2,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                Children =
                {
                    temperatureIcon,
                    temperatureLabel
                }
            };
            // When IsDetailAvailable is false, the temperature, battery, signal and escalation
            // elements are hidden together, leaving only the alert type and possibly the GPS label
            // in this row.
            stkTemperature.SetBinding(VisualElement.IsVisibleProperty, "IsDetailAvailable");

            Label batteryIcon = new Label
            {
                FontSize = 18,
                Style = (Style)Application.Current.Resources["IconLabel"],
                VerticalOptions = LayoutOptions.End
            };
            batteryIcon.SetBinding(Label.TextProperty, "BatteryIcon");
            batteryIcon.SetBinding(Label.TextColorProperty, "BatteryIconColor");

            Label batteryLabel = new Label
            {
                Style = (Style)Application.Current.Resources["SmallLabel"],
                VerticalOptions = LayoutOptions.End
            };
            batteryLabel.SetBinding(Label.TextProperty, "DisplayBattery");

            StackLayout stkBattery = new StackLayout
            {
                Spacing = 2,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                Children =
                {
                    batteryIcon,
                    batteryLabel
                }
            };
            stkBattery.SetBinding(VisualElement.IsVisibleProperty, "IsDetailAvailable");

            Label signalIcon = new Label
            {
                FontSize = 18,
                Style = (Style)Application.Current.Resources["IconLabel"],
                VerticalOptions = LayoutOptions.End
            };
            signalIcon.SetBinding(Label.TextProperty, "SignelIcon");
            signalIcon.SetBinding(Label.TextColorProperty, "SignelIconColor");

            Label signalLabel = new Label
            {
                Style = (Style)Application.Current.Resources["SmallLabel"],
                VerticalOptions = LayoutOptions.End
            };
            signalLabel.SetBinding(Label.TextProperty, "DisplaySignal");

            // Unlike the temperature and battery groups, the signal group sets no VerticalOptions,
            // so it keeps the stack's default vertical placement.
            StackLayout stkSignal = new StackLayout
            {
                Spacing = 2,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Children =
                {
                    signalIcon,
                    signalLabel
                }
            };
            stkSignal.SetBinding(VisualElement.IsVisibleProperty, "IsDetailAvailable");

            Label escalateLabel = new Label
            {
                FontSize = 18,
                VerticalOptions = LayoutOptions.End,
                Style = (Style)Application.Current.Resources["IconLabel"]
            };
            escalateLabel.SetBinding(Label.TextProperty, "EscalateImage");
            escalateLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDetailAvailable");
            escalateLabel.SetBinding(Label.TextColorProperty, "EscalateImageColor");

            // The order of the children sets the left-to-right order of the details row: alert
            // type, GPS, temperature, battery, signal, escalation.
            StackLayout stkDetails = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    stkTwo,
                    gpsLabel,
                    stkTemperature,
                    stkBattery,
                    stkSignal,
                    escalateLabel
                }
            };

            CheckBox cb = new CheckBox
            {
                Visual = VisualMarker.Default,
                Color = (Color)Application.Current.Resources["MainColor"]
            };
            // The handler is attached before the TwoWay binding is set. If the item's IsCheckBox
            // is already true when the binding applies, CheckedChanged fires during construction
            // as well as on user taps.
            cb.CheckedChanged += CheckBox_CheckedChanged;
            cb.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsCheckBox", BindingMode.TwoWay));
            // Binding the checkbox's BindingContext to "." makes the row's alert item reachable
            // from the sender inside CheckBox_CheckedChanged.
            cb.SetBinding(BindableObject.BindingContextProperty, new Binding("."));

            StackLayout stkCheck = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Children =
                {
                    cb
                }
            };

            // The three rows are stacked vertically with 10 units between them: top row, details
            // row, then the checkbox.
            StackLayout stkMainLayout = new StackLayout
            {
                Spacing = 10,
                Children =
                {
                    stkOne,
                    stkDetails,
                    stkCheck
                }
            };

            Sharpnado.MaterialFrame.MaterialFrame frame = new Sharpnado.MaterialFrame.MaterialFrame
            {
                MaterialTheme = Sharpnado.MaterialFrame.MaterialFrame.Theme.Acrylic
            };
            // Only the light-theme background is set on the frame's light-theme property: a fixed
            // light grey in light mode and the Dark resource in dark mode.
            frame.SetAppThemeColor(Sharpnado.MaterialFrame.MaterialFrame.LightThemeBackgroundColorProperty, Color.FromHex("#F1F1F1"), (Color)Application.Current.Resources["Dark"]);
            frame.CornerRadius = 5;
            frame.Padding = 10;

            TapGestureRecognizer tap = new TapGestureRecognizer();
            // The tap recognizer is on the MaterialFrame, so tapping anywhere on the card runs
            // ItemCommand with the row's alert item as the parameter.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ItemCommand", source: list));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            frame.GestureRecognizers.Add(tap);

            frame.Content = stkMainLayout;

            // With only 1 unit of padding and no shadow, the outer frame's background shows as a
            // thin border around the inner card.
            Frame outerFrame = new Frame
            {
                Padding = new Thickness(1),
                HasShadow = false,
                Content = frame
            };
            // The border colour is bound to the item's Opacity property, so each alert can colour
            // its own outline.
            outerFrame.SetBinding(VisualElement.BackgroundColorProperty, "Opacity");

            // The 8-unit grid padding spaces neighbouring cards apart in the list.
            Grid grid = new Grid
            {
                Padding = new Thickness(8),
                Children =
                {
                    outerFrame
                }
            };

            // The SwipeView is the root that the method returns, so the delete swipe applies to
            // the whole card, padding included.
            swipeView.Content = grid;
            return swipeView;
        }
    }
}
