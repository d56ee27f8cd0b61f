/*
 * Loads the signed-in user's tag list when the page initializes and runs a popup flow for
 * switching one tag off. Initialize awaits GetTagList, which reads a stored user id, calls the web
 * service and either replaces TagList or shows an alert. The Switchoff command routes to
 * OpenSwitchoff, which fetches the tag's current off configuration and formats start and
 * remaining-time text. It then opens a DeactivateLoraTag popup whose callbacks either save a new
 * configuration or cancel the existing one. IsBusy and LoadingText bracket every service call, and
 * CanExecute gates the command.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.Popup;
using rentaLix.ServiceConfiguration;
using Xamarin.Essentials;

namespace rentaLix.ViewModels
{
    public class TagListtViewModel:ViewModelBase
    {
        INavigationService _navigationService;
        WebServiceManager webServiceManager;
        /// <summary>
        /// Its can-execute check reads CanExecute, which OpenSwitchoff clears while a run is in
        /// progress.
        /// </summary>
        public DelegateCommand<LoraTagDetailsModel> Switchoff { get; set; }

        #region Public properties
        private ObservableCollection<LoraTagDetailsModel> _TagList;
        /// <summary>
        /// GetTagList replaces the whole collection with the service's result. SetProperty raises
        /// change notification so bound views refresh. A failed call leaves the previous value in
        /// place.
        /// </summary>
        public ObservableCollection<LoraTagDetailsModel> TagList
        {
            get
            {
                return _TagList;
            }
            set
            {
                SetProperty(ref _TagList, value);
            }
        }
        #endregion
        public TagListtViewModel(INavigationService navigationService) :base(navigationService)
        {
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
            Switchoff = new DelegateCommand<LoraTagDetailsModel>(async x=>await OpenSwitchoff(x),x=>CanExecute);
        }
        private async Task GetTagList()
        {
            // Preferences.Get returns 0 when no "UserID" key is stored, so the request is still
            // sent, with user id 0.
            int userid = Preferences.Get("UserID", 0);
            IsBusy = true;
            LoadingText = AppResources.Pleasewait;
            WebServiceResult<ObservableCollection<LoraTagDetailsModel>> result = await webServiceManager.GetLinkTagNew(userid);
             // The busy flag is cleared before the result is inspected, so the loading indicator
             // hides before either the list update or the alert.
             IsBusy = false;
            if (result.ErrorCode == 0)
            {
                TagList = result.Data;
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage));
            }
        
        }
        /// <summary>
        /// CanExecute is cleared first so the command cannot start a second flow while this one is
        /// awaiting. The finally block sets it back even when a step throws.
        /// </summary>
        private async Task OpenSwitchoff(object obj)
        {
            try
            {
            CanExecute = false;
            // Both texts start empty and stay empty when the configuration lacks those fields.
            // They are passed to the popup only as display text.
            string timediff =string.Empty, pendingtime = string.Empty;
            var Data = obj as LoraTagDetailsModel;
            IsBusy = true;
            LoadingText = AppResources.Pleasewait;
            WebServiceResult<DeviceSwitchOffReq> result = await webServiceManager.GetDeviceOffConfig(Data.LoraTagID);
            IsBusy = false;
                
                if (result.Data != null)
                {
                    if (result.Data.cfg_changed != null)
                    {
                        // The null check is on cfg_changed, while the text appended is
                        // strcfg_changed.
                        timediff = AppResources.TimeStart + result.Data.strcfg_changed;
                    }
                    if(result.Data.PendingTime!= null)
                    {
                        // PendingTime is split into hours by dividing by 60 and minutes by taking
                        // the remainder. For an integer value of 135 this gives 2 hours and 15
                        // minutes. For 45 it gives 0 hours, so the minutes-only wording is used.
                        var Hours = result.Data.PendingTime / 60;
                        var mins = result.Data.PendingTime % 60;
                        if (Hours == 0)
                        {
                            pendingtime = $"{AppResources.Remainingtime} {mins} {AppResources.minutes}";
                        }
                        else
                        {
                            pendingtime = $"{AppResources.Remainingtime} {Hours} {AppResources.hours} {mins} {AppResources.minutes}";
                        }
                        
                    }

                   
                }
                // A tag reported as "Permanent off" only gets an information alert. Any other
                // status, or a null Data, opens the deactivate popup.
                if (result.Data != null && result.Data.DeviceStatus == "Permanent off")
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.loraispermanentalyoff));

                }
                else
                {
                    // The popup receives, in order: a save callback taking the permanent choice
                    // and the hours text; the current hours as text and the current permanent
                    // flag, both null when Data is null; a cancel-configuration callback; and the
                    // two formatted strings.
                    await PopupNavigation.Instance.PushAsync(new DeactivateLoraTag(async (NextManula, SwitchHours) =>
                    {
                        // A non-permanent switch-off needs an hours entry. A blank or whitespace
                        // entry shows an alert and leaves the deactivate popup open.
                        if(NextManula== false && string.IsNullOrEmpty(SwitchHours?.Trim()))
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.nextmanulswtich));
                        }
                        else
                        {
                            // The deactivate popup closes only after the entry passes the first
                            // check, so the later validation alerts appear with it already gone.
                            await PopupNavigation.Instance.PopAsync();
                        if (NextManula == false)
                        {

                            // TryParse accepts only whole numbers, so "2.5" leads to the
                            // numbers-only alert. The range check then requires 1 to 24, so "0" or
                            // "25" gives the hours-between alert.
                            if(int.TryParse(SwitchHours,out int sh))
                            {
                                    if(Convert.ToDouble(SwitchHours) <= 24 && Convert.ToDouble(SwitchHours) >= 1)
                                    {

                                            IsBusy = true;
                                            LoadingText = AppResources.Pleasewait;
                                            // The request always sends isDeviceEnable as true. The
                                            // empty-string case for DeviceHours cannot occur here
                                            // because TryParse has already succeeded.
                                            WebServiceResult<bool> Switchoffresult = await webServiceManager.LoraTagOnOffConfigration(new DeviceSwitchOffReq()
                                            {
                                                isDeviceEnable = true,
                                                LoraTagID = Data.LoraTagID,
                                                DeviceHours = SwitchHours == "" ? 0 : Convert.ToInt32(SwitchHours),
                                                IsDevicePermanentOff = NextManula
                                            });
                                            IsBusy = false;
                                            if (Switchoffresult.ErrorCode == 0)
                                            {
                                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.LoraTagSaved));
                                            }
                                            else
                                            {
                                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, Switchoffresult.ErrorMessage));
                                            }
                                    }
                                    else
                                    {
                                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.hoursbetween));

                                    }
                                }
                                else
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.NumbersareAllowed));

                                }
                            }
                            else
                        {
                            // The permanent branch skips hour validation; DeviceHours is sent as 0
                            // for an empty or non-numeric entry and otherwise as the entered number.
                            IsBusy = true;
                            LoadingText = AppResources.Pleasewait;
                            WebServiceResult<bool> Switchoffresult = await webServiceManager.LoraTagOnOffConfigration(new DeviceSwitchOffReq()
                            {
                                isDeviceEnable = true,
                                LoraTagID = Data.LoraTagID,
                                DeviceHours = int.TryParse(SwitchHours, out int hours) ? hours : 0,
                                IsDevicePermanentOff = NextManula
                            });
                            IsBusy = false;
                            if (Switchoffresult.ErrorCode == 0)
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.LoraTagSaved));
                            }
                            else
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, Switchoffresult.ErrorMessage));
                            }
                        }
                     }
                    }, result.Data?.DeviceHours.ToString() , result.Data?.IsDevicePermanentOff,async () =>
                    {
                        // PopAllAsync closes every open popup, including the deactivate popup,
                        // before the confirmation is shown.
                        await PopupNavigation.Instance.PopAllAsync();
                            await PopupNavigation.Instance.PushAsync(new NewConfirmPopup(AppResources.Confirmation, AppResources.cancelthisoffconfiguration, async () =>
                            {
                                await PopupNavigation.Instance.PopAsync();
                                IsBusy = true;
                                LoadingText = AppResources.Pleasewait;
                                // AppConfig_idx comes from the configuration fetched when this
                                // flow started, captured by the closure. It may differ from the
                                // server's state if the configuration changed since then.
                                WebServiceResult<bool> cancelresult = await webServiceManager.CancelDeviceOffConfigration(result.Data.AppConfig_idx);
                                IsBusy = false;
                                if (cancelresult.ErrorCode == 0)
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Success, AppResources.Switchoffconfigurationcancel));
                                }
                                else
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, cancelresult.ErrorMessage));

                                }

                            }));
                    }, timediff,pendingtime));
                    // The popup already holds its own references to these strings, so clearing the
                    // locals does not change what it displays.
                    timediff = null;
                    pendingtime = null;
                }

            }
            catch(Exception ex)
            {

            }
            finally
            {
                // This runs as soon as PushAsync returns, which is when the popup is shown, not
                // when the user finishes with it. The command is therefore enabled again while the
                // popup is still open.
                CanExecute = true;

            }

        }

        #region Navigations

        /// <summary>
        /// As an async void override, this returns to its caller at the first await, so the page
        /// can appear before the list has loaded.
        /// </summary>
        public async override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Base initialization runs first, then the list is fetched.
            await GetTagList();
        }
        #endregion
    }
}
