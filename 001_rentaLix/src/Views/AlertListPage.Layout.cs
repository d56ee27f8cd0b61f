/*
 * Builds the alerts page in code, binding the toolbar, delete button and refreshable alert list to
 * view-model properties by name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using rentaLix.ViewModels;
using rentaLix.GlobalPopUpAndLoading;

namespace rentaLix.Views
{
    public partial class AlertListPage : ContentPage
    {
        /// <summary>
        /// Visible only while the bound IsDelete is true.
        /// </summary>
        private Button DeleteButton;
        private CollectionView list;

        private void InitializeComponent()
        {
            Title = (string)new Helpers.TranslateExtension { Text = "Alerts" }.ProvideValue(null);
            this.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)Application.Current.Resources["Light"],
                (Color)Application.Current.Resources["Dark"]);

            var cubeTypeItem = new ToolbarItem { StyleId = "AuthorLabel" };
            cubeTypeItem.SetBinding(MenuItem.TextProperty, "CubeType");
            cubeTypeItem.SetBinding(MenuItem.CommandProperty, "CubeTypeCommand");
            ToolbarItems.Add(cubeTypeItem);

            var cubeTypeIconItem = new ToolbarItem();
            cubeTypeIconItem.SetBinding(MenuItem.CommandProperty, "CubeTypeCommand");
            cubeTypeIconItem.IconImageSource = new FontImageSource
            {
                Glyph = "\uFFD0",
                FontFamily = (OnPlatform<string>)Application.Current.Resources["MaterialFontFamily"],
                Color = Color.White
            };
            ToolbarItems.Add(cubeTypeIconItem);

            var layout = new StackLayout { Orientation = StackOrientation.Vertical };

            DeleteButton = new Button
            {
                StyleId = "DeleteButton",
                Text = "Delete Selected",
                BackgroundColor = Color.Red,
                TextColor = Color.White,
                Margin = new Thickness(5, 10, 5, 0)
            };
            DeleteButton.SetBinding(VisualElement.IsVisibleProperty, "IsDelete");
            DeleteButton.SetBinding(Button.CommandProperty, "DeleteManyCommand");
            layout.Children.Add(DeleteButton);

            var contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefresh");

            var listGrid = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            list = new CollectionView
            {
                StyleId = "list",
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                SelectionMode = SelectionMode.None
            };
            list.SetBinding(SelectableItemsView.SelectionChangedCommandParameterProperty, new Binding("SelectedItem", source: list));
            Grid.SetRow(list, 0);
            list.SetBinding(ItemsView.ItemsSourceProperty, "AlertList");
            list.Scrolled += CollectionView_Scrolled;

            var emptyLabel = new Label
            {
                Text = (string)new Helpers.TranslateExtension { Text = "NoAlerts" }.ProvideValue(null),
                Style = (Style)Application.Current.Resources["LargLabel"],
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center
            };
            list.EmptyView = emptyLabel;
            list.ItemTemplate = new DataTemplate(CreateAlertItemView);

            listGrid.Children.Add(list);
            refreshView.Content = listGrid;

            contentGrid.Children.Add(refreshView);
            contentGrid.Children.Add(new CubeType());
            contentGrid.Children.Add(new Loading());
            layout.Children.Add(contentGrid);

            Content = layout;
        }
    }
}
