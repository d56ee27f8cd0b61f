/*
 * Lists link tags from a caller-owned collection and routes its buttons to closing the popup or to
 * the save and scan callbacks the caller supplies.
 */
using Rg.Plugins.Popup.Pages;
using rentaLix.ServiceConfiguration;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using rentaLix.Model;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace rentaLix.Popup.CubePopup
{
    public partial class LinkTagPopup : PopupPage
    {
        private ServiceConfiguration.WebServiceManager webServiceManager;
         
        private Action _Save;
        

        private Action _Scan;
          
        public LinkTagPopup(System.Collections.ObjectModel.ObservableCollection<LinkTag> linkTags, Action Save, Action Scan)
        {
            InitializeComponent();

            webServiceManager = new ServiceConfiguration.WebServiceManager();
            this._Save = Save;
            this._Scan = Scan;
            // The caller's ObservableCollection is bound itself, so tags it later adds or removes
            // show up without resetting the source.
            ItemList.ItemsSource = linkTags;
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
        private void Button_Clicked_1(Object sender, EventArgs e)
        {
            // A null Save callback throws NullReferenceException here, since the constructor does
            // not check it.
            _Save();
        }

        private void ButtonScan_Clicked(object sender, EventArgs e)
        {
            _Scan();
        }
    }
}
