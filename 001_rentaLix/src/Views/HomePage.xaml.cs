/*
 * When the page appears, it reads the "Initial" preference and, only when that is false, fetches a
 * list of selectable items through the view model's web service manager. It shows their texts in a
 * ConfirmAsync popup and saves the chosen item's value back through the same manager. IsBusy is
 * raised around each service call. A failed save offers an alert whose callback reruns the whole
 * flow.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using rentaLix.ViewModels;
using System.Threading.Tasks;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.AppResource;
using rentaLix.Helpers;
using Newtonsoft.Json;
using System.Collections.Generic;
using rentaLix.ServiceConfiguration;
using rentaLix.Model;
using System.Linq;

namespace rentaLix.Views
{
    public partial class HomePage : ContentPage
    {
        HomePageViewModel Model;
        public HomePage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            // ConfigPopup dereferences Model, so BindingContext must already be a
            // HomePageViewModel when the page appears.
            Model = BindingContext as HomePageViewModel;
            await ConfigPopup();
        }

        public async Task ConfigPopup()
        {
            try
            {
                // A missing key yields true, so nothing runs unless "Initial" has been stored as
                // false.
                bool Calibration = Preferences.Get("Initial", true);
                if (!Calibration)
                {
                    Model.IsBusy = true;
                    WebServiceResult<List<CSelectItem>> webServiceResult = await Model.webServiceManager.GetDefaultConfigLib();
                    Model.IsBusy = false;
                    if (webServiceResult.ErrorCode == 0)
                    {
                        List<string> strings = new List<string>();

                        foreach (var item in webServiceResult.Data)
                        {
                            strings.Add(item.Text);
                        }

                        // Runs later, when the user picks an entry, so it sits outside the try
                        // below and resets IsBusy itself; the picked text is matched back to the
                        // first item with that text.
                        Action<string> action = async (string x) =>
                          {
                              var Itemss = webServiceResult.Data.Where(a => a.Text == x).FirstOrDefault();

                              // The item's Value string must parse as an int, and CreatedBy falls
                              // back to 0 when no UserID is stored.
                              HomeDefaultConfig data = new HomeDefaultConfig()
                              {
                                  DefaultConfigID = int.Parse(Itemss.Value),
                                  SaveTag = false,
                                  CreatedBy = Preferences.Get("UserID", 0)
                              };
                              Model.IsBusy = true;
                              var saveResult = await Model.webServiceManager.SaveDefaultTranmitterConfig(data);
                              Model.IsBusy = false;
                              if (saveResult.ErrorCode == 0)
                              {
                                  await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Success, "Initial Configuration saved successfully.", null), true);
                              }
                              else
                              {
                                  // Dismissing this alert restarts ConfigPopup, which fetches the
                                  // list again and reopens the selection popup.
                                  await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, saveResult.ErrorMessage, async () =>
                                  {
                                      await ConfigPopup();
                                  }), true);
                              }
                          };
                        await PopupNavigation.Instance.PushAsync(new ConfirmAsync("Initial Cube Configuration", strings, action), true);
                        // Returning here keeps the fetch-failure alert below from showing after a
                        // successful fetch.
                        return;
                    }
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, webServiceResult.ErrorMessage, null), true);
                }
            }
            finally
            {
                Model.IsBusy = false;
            }
        }

    }
}
