/*
 * Shows the caller's configuration entries in a popup list; tapping an entry passes its
 * DeviceCustomConfig_Idx to the supplied callback, and the button closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using rentaLix.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Popup.CubePopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurationListPopup : PopupPage
    {
        Action<int> _action;

        public ConfigurationListPopup(ObservableCollection<ConfigurationList> lists, Action<int> action)
        {
            InitializeComponent();
            // Binding the caller's ObservableCollection itself means later adds or removes show up
            // in the open list.
            ItemList.ItemsSource = lists;
            _action = action;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Pops the topmost popup from the Rg.Plugins.Popup stack.
            await PopupNavigation.Instance.PopAsync();
        }

        private void ItemList_SelectionChanged(object sender, ItemTappedEventArgs e)
        {
            var data = e.Item as ConfigurationList;
            _action(data.DeviceCustomConfig_Idx);
        }
    }
}
