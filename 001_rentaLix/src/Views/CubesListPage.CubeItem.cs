/*
 * Builds in code the card shown for each entry of the cube list: a bold bound name, caption/value
 * rows for model, serial number, IMEI, firmware, update time and SIM expiry, a tappable
 * current-configuration link and three action buttons. CreateCubeItem assembles the card,
 * CreateActionFrame and CreateCaptionText produce its repeated pieces, and FindResource and
 * Translate resolve styles, colours and captions. Value bindings resolve against each item's own
 * binding context, while the tap command bindings use ItemList as their source, so those commands
 * come from the list's BindingContext and get the tapped item as their parameter.
 */
using System;
using rentaLix.Helpers;
using Sharpnado.MaterialFrame;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CubesListPage : ContentPage
    {
        /// <summary>
        /// Each call builds a new tree of views, so every item gets its own controls. The return
        /// type is object, but the value is the padded root Grid.
        /// </summary>
        private object CreateCubeItem()
        {
            var header = new Label
            {
                Style = (Style)FindResource("MeadiumLabel"),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            // The binding path has no source, so it resolves against the item this card is bound
            // to.
            header.SetBinding(Label.TextProperty, "FriendlyName");

            var modelRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            // FillAndExpand lets this label take the spare width, which pushes the serial-number
            // label to the right end of the row.
            modelRow.Children.Add(new Label
            {
                Style = (Style)FindResource("SmallLabel"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FormattedText = CreateCaptionText("Model", "model_no")
            });
            modelRow.Children.Add(new Label
            {
                Style = (Style)FindResource("SmallLabel"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.End,
                FormattedText = CreateCaptionText("SN", "serial_no")
            });

            var imeiRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            imeiRow.Children.Add(new Label
            {
                Style = (Style)FindResource("SmallLabel"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FormattedText = CreateCaptionText("IMEI", "imei")
            });
            imeiRow.Children.Add(new Label
            {
                Style = (Style)FindResource("SmallLabel"),
                HorizontalOptions = LayoutOptions.End,
                FormattedText = CreateCaptionText("FW", "fw_version")
            });

            var updated = new Label
            {
                Style = (Style)FindResource("SmallLabel"),
                FontSize = 14,
                FormattedText = CreateCaptionText("Updated", "strLastUpdated")
            };

            var simExpiry = new Label
            {
                Style = (Style)FindResource("SmallLabel"),
                FormattedText = CreateCaptionText("SimExpireDate", "strSimExpireDate")
            };

            var currentConfiguration = new Label
            {
                FontSize = 16,
                Text = Translate("CurrentConfiguration"),
                TextDecorations = TextDecorations.Underline,
                FontAttributes = FontAttributes.Bold
            };
            currentConfiguration.SetAppThemeColor(Label.TextColorProperty, Color.DarkBlue, Color.White);
            // Enabled state follows the item's IsEnable value. The tap command is bound separately
            // below.
            currentConfiguration.SetBinding(IsEnabledProperty, "IsEnable");
            var currentConfigurationTap = new TapGestureRecognizer();
            // Using ItemList as the source means the command is looked up on the list's
            // BindingContext, not on the item.
            currentConfigurationTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CurrentConfiguration", source: ItemList));
            // The path "." passes the bound item itself, so one shared command knows which cube
            // was tapped.
            currentConfigurationTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            currentConfiguration.GestureRecognizers.Add(currentConfigurationTap);

            // Three star columns split the width equally among the three action buttons, one per
            // column.
            var actions = new Grid { Margin = new Thickness(0, 5, 0, 0) };
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actions.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Thickness(5, 10) gives 5 horizontal and 10 vertical padding, while the other two
            // buttons get 10 on every side.
            actions.Children.Add(CreateActionFrame(0, new Thickness(5, 10), "Configuration", "Configuration"));
            actions.Children.Add(CreateActionFrame(1, new Thickness(10), "LinkTag", "LinkTag"));
            actions.Children.Add(CreateActionFrame(2, new Thickness(10), "Switchoff", "Switchoff"));

            var content = new StackLayout();
            content.Children.Add(header);
            content.Children.Add(modelRow);
            content.Children.Add(imeiRow);
            content.Children.Add(updated);
            content.Children.Add(simExpiry);
            content.Children.Add(currentConfiguration);
            content.Children.Add(actions);

            var card = new MaterialFrame
            {
                MaterialTheme = MaterialFrame.Theme.Light,
                CornerRadius = 5,
                Padding = new Thickness(10, 15),
                Content = content
            };
            // Light theme uses #F1F1F1 and dark theme uses the "Dark" resource as the card
            // background.
            card.SetAppThemeColor(MaterialFrame.LightThemeBackgroundColorProperty, Color.FromHex("#F1F1F1"), (Color)FindResource("Dark"));

            // A white frame with padding of 1 shows as a one-unit outline around the card.
            var border = new Frame
            {
                Padding = new Thickness(1),
                BackgroundColor = Color.White,
                HasShadow = false,
                Content = card
            };

            var root = new Grid { Padding = new Thickness(7) };
            root.Children.Add(border);
            return root;
        }

        /// <summary>
        /// The command path is built by joining strings, so "LinkTag" binds to
        /// BindingContext.LinkTag on ItemList. The column index places the frame in the caller's
        /// grid.
        /// </summary>
        private Frame CreateActionFrame(int column, Thickness padding, string commandName, string captionKey)
        {
            var caption = new Label
            {
                Style = (Style)FindResource("SmallLabel"),
                FontSize = 12,
                Text = Translate(captionKey),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };

            var frame = new Frame
            {
                CornerRadius = 5,
                Padding = padding,
                HasShadow = false,
                BackgroundColor = (Color)FindResource("MainColor"),
                Content = caption
            };
            Grid.SetColumn(frame, column);

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + commandName, source: ItemList));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            frame.GestureRecognizers.Add(tap);

            return frame;
        }

        /// <summary>
        /// For ("IMEI", "imei") the result reads as the translated IMEI caption, then " : ", then
        /// the item's imei value. The caption and separator are bold. Only the last span is bound.
        /// </summary>
        private static FormattedString CreateCaptionText(string captionKey, string valuePath)
        {
            var text = new FormattedString();
            text.Spans.Add(new Span { Text = Translate(captionKey), FontAttributes = FontAttributes.Bold });
            text.Spans.Add(new Span { Text = " : ", FontAttributes = FontAttributes.Bold });
            var value = new Span();
            value.SetBinding(Span.TextProperty, valuePath);
            text.Spans.Add(value);
            return text;
        }

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application dictionary.
        /// Callers cast the result, so a value of the wrong type fails at their cast.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // The markup extension is called directly with no service provider. The text is
            // translated once, when the view is built.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
