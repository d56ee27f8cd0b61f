/*
 * Shows the given items in a popup list headed "Select " plus the title; picking one closes the
 * popup and hands the selected item to the caller's action.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using rentaLix.Helpers;
using rentaLix.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageListPopup : PopupPage
    {
        readonly IEnumerable<object> list;
        readonly Action<object> _action;
        
        public MessageListPopup(IEnumerable<object> items, Action<object> action, string title)
        {
            InitializeComponent();
            SelectList.ItemsSource = items;
            this.list = items;
            _action = action;
            this.title.Text = "Select " + title;
        }

        async void SelectList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The popup is removed first, so the callback runs only after this page has left the
            // popup stack.
            await PopupNavigation.Instance.PopAsync();
            _action.Invoke(e.SelectedItem);
        }
    }
}
