/*
 * Shows a searchable pick list in a popup; choosing an item closes the popup, then hands the item
 * to the callback given at construction, and a tap just closes it.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Services;
using rentaLix.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountryPopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Full item set, so each search filters from all items rather than the last result.
        /// </summary>
        readonly List<ItemModel> list;
        readonly Action<ItemModel> _action;

        public CountryPopUp(List<ItemModel> items, Action<ItemModel> action)
        {
            InitializeComponent();

            CountryList.ItemsSource = items;

            list = items;

            _action = action;
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        async void CountryList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as ItemModel;

            await PopupNavigation.Instance.PopAsync();

            _action.Invoke(item);
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Lowercased substring match; empty search text keeps every item.
            CountryList.ItemsSource = list.FindAll(x => x.Text.ToLower().Contains(e.NewTextValue.ToLower()));
        }
    }
}
