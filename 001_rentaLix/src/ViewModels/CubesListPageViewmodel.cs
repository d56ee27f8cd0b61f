/*
 * Drives a page that lists the user's cubes and offers per-cube actions as Prism commands that
 * take the tapped CubeListModel. On Initialize, GetCubeList loads the cubes and the configuration
 * profiles through WebServiceManager, and the Configuration command later offers those profiles
 * and reloads the list after one is applied. The other commands fetch data for one cube by its
 * device_idx and show it in Rg.Plugins popups. The popups send the user's choices back through
 * callbacks, including a QR scan path for linking tags. Most service replies are branched on
 * ErrorCode, with 0 meaning success. The IsBusy, LoadingText and CanExecute flags from the base
 * class are shared by every action and toggled around each request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Commands;
using Xamarin.Essentials;
using rentaLix.Model;
using rentaLix.Popup.CubePopup;
using Prism.Navigation;
using System.Collections.ObjectModel;
using rentaLix.AppResource;
using rentaLix.ServiceConfiguration;
using Rg.Plugins.Popup.Services;
using rentaLix.Helpers;
using ZXing.Net.Mobile.Forms;
using rentaLix.GlobalPopUpAndLoading;

namespace rentaLix.ViewModels
{
    /// <summary>
    /// View model for the cube list page; all state it shows comes from the service calls below and
    /// is replaced, not merged, on each load.
    /// </summary>
    public class CubesListPageViewmodel : ViewModelBase
    {
        /// <summary>
        /// Used only by SearchBleCommand to navigate by page key.
        /// </summary>
        private readonly INavigationService _navigationService;
        /// <summary>
        /// A single WebServiceManager per view model instance, shared by every request in this
        /// class.
        /// </summary>
        private readonly WebServiceManager webServiceManager;


        /// <summary>
        /// The three commands built here are stored in settable properties, so the same instances
        /// stay bound to the view. Each command's predicate reads the shared CanExecute flag, which
        /// the action methods clear while working and set back in their finally blocks.
        /// </summary>
        public CubesListPageViewmodel(INavigationService navigationService) : base(navigationService)
        {

            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
            // GetCurrentConfiguration is synchronous and only queues its work, so this lambda
            // returns at once.
            CurrentConfiguration = new DelegateCommand<CubeListModel>(x => { GetCurrentConfiguration(x); }, x => CanExecute);
            LinkTag = new DelegateCommand<CubeListModel>(async x => { await OpenLinkTag(x); }, x => CanExecute);
            Switchoff = new DelegateCommand<CubeListModel>(async x => { await OpenSwitchoff(x); }, x => CanExecute);
        }

        /// <summary>
        /// The getter builds a new command on each read and gives it no canExecute predicate, so
        /// this command stays enabled regardless of CanExecute.
        /// </summary>
        public DelegateCommand<CubeListModel> SearchBleCommand
        {
            get
            {
                return new DelegateCommand<CubeListModel>(async (x) =>
                {
                    try
                    {
                        // "BluetoothPage" is a Prism navigation key resolved against the
                        // registered pages; any failure is swallowed and the user stays on this
                        // page.
                        await _navigationService.NavigateAsync("BluetoothPage");
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Sets CanExecute to true even though this command never cleared it, so
                        // opening the Bluetooth page also re-enables the other cube commands.
                        CanExecute = true;
                    }
                });
            }
        }

        /// <summary>
        /// Fetches the tags available for the cube and branches on ErrorCode. A code of 0 opens the
        /// link popup directly. A code of 1 first asks the user to activate BLE, and any other code
        /// shows the server message.
        /// </summary>
        private async Task OpenLinkTag(object obj)
        {
            try
            {
                // CanExecute is set back to true in the finally block once the fetch has run and
                // its popup is shown, so the command cannot be re-entered while a request is in
                // flight.
                CanExecute = false;
                // The work is awaited on the main thread, so exceptions thrown inside it reach
                // the surrounding catch block.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    CubeListModel Data = obj as CubeListModel;
                    IsBusy = true;
                    LoadingText = AppResources.Pleasewait;
                    // The user id comes from Preferences and falls back to 0 when none is stored.
                    var result = await webServiceManager.GetLinkTag(Preferences.Get("UserID", 0), Data.device_idx);

                    IsBusy = false;

                    // The same list is captured by both the direct path and the confirm callback,
                    // so both hand the same collection to ActivateLink.
                    var list = result?.Data;
                    if (result.ErrorCode == 0)
                    {
                        await ActivateLink(list, Data.device_idx);
                    }
                    else if (result.ErrorCode == 1)
                    {
                        // The callback runs only if the user confirms. It pops this confirm popup
                        // before pushing the link popup, so the two do not stack.
                        await PopupNavigation.Instance.PushAsync(new NewConfirmPopup(AppResources.BLETagLink, AppResources.BLEisnotactivated + "\n" + AppResources.youwantactivate, async () =>
                        {
                            await PopupNavigation.Instance.PopAsync();
                            await ActivateLink(list, Data.device_idx);
                        }));
                    }
                    else
                    {
                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage));
                    }

                });
            }
            catch (Exception e)
            {
                // Any exception from the main-thread work ends up here and is shown as an alert
                // with its raw message.
                PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, e.Message));
            }
            finally
            {
                CanExecute = true;
            }
        }

        /// <summary>
        /// Opens LinkTagPopup with two callbacks: the first saves the tags the user ticked, and the
        /// second links a tag by scanning its QR code instead. Both paths end in SaveTagsLink for
        /// DeviceId and read its ErrorCode the same way: 0 gives a success alert, 1 gives
        /// PendingPopUp, and any other code shows the server message.
        /// </summary>
        private async Task ActivateLink(ObservableCollection<LinkTag> list, int DeviceId)
        {

            await PopupNavigation.Instance.PushAsync(new LinkTagPopup(list, async () =>
            {
                // The selection is read from the IsSelected flags the popup sets on the same
                // LinkTag objects. Ticking 2 of 5 tags sends a list of 2, and ticking none sends
                // an empty list.
                List<LinkTag> SelectedItem = list.Where(x => x.IsSelected == true).ToList();
                // Clears the link popup and anything beneath it before the busy overlay is shown.
                await PopupNavigation.Instance.PopAllAsync();
                IsBusy = true;
                LoadingText = AppResources.Pleasewait;
                var response = await webServiceManager.SaveTagsLink(new InputLinkTag { DeviceID = DeviceId, objTags = SelectedItem });

                IsBusy = false;
                if (response.ErrorCode == 0)
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.Tagssuccessfullylinked));
                }
                else if (response.ErrorCode == 1)
                {
                    await PopupNavigation.Instance.PushAsync(new PendingPopUp());
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, response.ErrorMessage));
                }

            }, async () =>
            {
                // If camera permission is not granted, the callback returns with no message and
                // the link popup stays open.
                var Requeststatus = await CommanHelper.CheckAndRequestPermissionAsync(new Permissions.Camera());
                if (Requeststatus != PermissionStatus.Granted)
                {
                    return;
                }

                // Removes only the top popup, the link popup, before the modal scanner is pushed.
                await PopupNavigation.Instance.PopAsync();
                ZXingScannerPage scannerPage = new ZXingScannerPage()
                {
                    Title = AppResources.ScanQRCode
                };

                scannerPage.OnScanResult += (result) =>
                {
                    // Stops scanning first, so further frames do not raise OnScanResult again
                    // while this result is handled.
                    scannerPage.IsScanning = false;

                    // Popping the modal and updating bound properties are marshalled to the main
                    // thread from the scan handler.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                        IsBusy = true;
                        // The scanned text is sent with the user id. The reply's Data carries the
                        // TagID and FriendlyName used below.
                        var res = await webServiceManager.ScanQRCodeAsync(result.ToString(), Preferences.Get("UserID", 0));
                        IsBusy = false;
                        if (res.ErrorCode == 0)
                        {
                            // An empty or missing FriendlyName means the tag has no name yet, so
                            // the user is asked for one before linking. Otherwise the tag is
                            // linked straight away.
                            if (string.IsNullOrEmpty(res.Data?.FriendlyName))
                            {
                                // AddTagNamePopUp passes the typed name back through this
                                // callback.
                                await PopupNavigation.Instance.PushAsync(new AddTagNamePopUp(async (string tagName) =>
                                {
                                    await PopupNavigation.Instance.PopAllAsync();
                                    IsBusy = true;

                                    // Saves the name against res.Data.TagID for this user. The tag
                                    // is linked to the device only if this call returns ErrorCode
                                    // 0.
                                    var responseData = await webServiceManager.LinkTagApi(new DeviceAccessories
                                    {
                                        FriendlyName = tagName,
                                        UserID = Preferences.Get("UserID", 0),
                                        TagID = res.Data.TagID
                                    });


                                    IsBusy = false;
                                    if (responseData.ErrorCode == 0)
                                    {
                                        // The success alert stays open while the link request
                                        // runs, so the next result popup stacks on top of it.
                                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Success, AppResources.Tagnamesavedsuccessfully));

                                        IsBusy = true;
                                        LoadingText = AppResources.Pleasewait;
                                        // Links only the one scanned tag by its ID; the other
                                        // LinkTag fields keep their defaults.
                                        var response = await webServiceManager.SaveTagsLink(new InputLinkTag { DeviceID = DeviceId, objTags = new List<LinkTag> { new LinkTag { ID = res.Data.TagID } } });

                                        IsBusy = false;
                                        if (response.ErrorCode == 0)
                                        {
                                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.Tagssuccessfullylinked));
                                        }
                                        else if (response.ErrorCode == 1)
                                        {
                                            await PopupNavigation.Instance.PushAsync(new PendingPopUp());
                                        }
                                        else
                                        {
                                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, response.ErrorMessage));
                                        }
                                    }
                                    else
                                    {
                                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, responseData.ErrorMessage));
                                    }
                                }));
                            }
                            else
                            {
                                IsBusy = true;
                                LoadingText = AppResources.Pleasewait;
                                // The same single-tag link as the named path, done directly
                                // because the tag already has a FriendlyName.
                                var response = await webServiceManager.SaveTagsLink(new InputLinkTag { DeviceID = DeviceId, objTags = new List<LinkTag> { new LinkTag { ID = res.Data.TagID } } });

                                IsBusy = false;
                                if (response.ErrorCode == 0)
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.Tagssuccessfullylinked));
                                }
                                else if (response.ErrorCode == 1)
                                {
                                    await PopupNavigation.Instance.PushAsync(new PendingPopUp());
                                }
                                else
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, response.ErrorMessage));
                                }
                            }
                        }
                        else
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, res.ErrorMessage));
                        }
                    });
                };

                // Cancel stops scanning and closes the modal scanner without calling the server.
                ToolbarItem toolbarItem = new ToolbarItem();
                toolbarItem.Text = AppResources.Cancel;
                toolbarItem.Clicked += (s, ev) =>
                 {
                     scannerPage.IsScanning = false;
                     Device.BeginInvokeOnMainThread(() =>
                     {
                         // The pop is queued to the main thread and not awaited.
                         Application.Current.MainPage.Navigation.PopModalAsync();
                     });
                 };

                // Wrapping the scanner in a NavigationPage gives it a title bar where the Cancel
                // toolbar item appears.
                NavigationPage scannerPageNav = new NavigationPage(scannerPage);
                scannerPageNav.ToolbarItems.Add(toolbarItem);
                // Pushed modally on the app's MainPage navigation rather than through Prism, which
                // is why both the scan handler and Cancel close it with PopModalAsync.
                await Application.Current.MainPage.Navigation.PushModalAsync(scannerPageNav);


            }));
        }

        /// <summary>
        /// Loads the cube's switch-off configuration and formats its start time and remaining time.
        /// If the cube is permanently off it only reports that; otherwise it opens DeactivateCube.
        /// That popup returns NextManula and SwitchHours through a save callback. A second callback
        /// removes the configuration by AppConfig_idx.
        /// </summary>
        async Task OpenSwitchoff(object obj)
        {
            try
            {
                CanExecute = false;
                // Both labels stay empty when there is no data or the matching field is null, and
                // are passed to the popup unchanged.
                string SwitchRemainingTime = string.Empty;
                string TimeStart = string.Empty;
                // A null or non-CubeListModel argument throws here, and the catch block shows the
                // exception's message.
                var Data = obj as CubeListModel;
                IsBusy = true;
                LoadingText = AppResources.Pleasewait;
                var result = await webServiceManager.GetDeviceOffConfig(Data.device_idx);
                IsBusy = false;
                // Data may be null; the popup then opens with null values for the current hours
                // and the permanent-off flag.
                if (result.Data != null)
                {
                    if (result.Data.cfg_changed != null)
                    {
                        // The null check is on cfg_changed, but the text appended is
                        // strcfg_changed, the server's preformatted value.
                        TimeStart = AppResources.TimeStart + result.Data.strcfg_changed;
                    }
                    if (result.Data.PendingTime != null)
                    {
                        // PendingTime is in minutes. For example, 135 gives 2 and 15 and is shown
                        // with hours and minutes, while 45 gives 0 and 45 and is shown as minutes
                        // only.
                        var RemainingHour = result.Data.PendingTime / 60;
                        var RemainingMinute = result.Data.PendingTime % 60;
                        if (RemainingHour == 0)
                        {
                            SwitchRemainingTime = string.Format("{0} {1} {2}", AppResources.Remainingtime, RemainingMinute, AppResources.minutes);
                        }
                        else
                        {
                            SwitchRemainingTime = string.Format("{0} {1} {2} {3} {4}", AppResources.Remainingtime, RemainingHour, AppResources.hours, RemainingMinute, AppResources.minutes);
                        }
                    }
                }

                // The status is compared exactly, case included, so any other text opens the
                // configuration popup.
                if (result.Data != null && result.Data.DeviceStatus == "Permanent off")
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.cubeispermanentalyoff));
                }
                else
                {
                    // The arguments after the save callback are, in order: current hours as text,
                    // the current permanent-off flag, the cancel callback, and the two labels
                    // built above.
                    await PopupNavigation.Instance.PushAsync(new DeactivateCube(async (NextManula, SwitchHours) =>
                    {
                        // When NextManula is false, hours are required. This alert stacks over
                        // DeactivateCube, which stays open so the value can be corrected.
                        if (NextManula == false && string.IsNullOrEmpty(SwitchHours?.Trim()))
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.nextmanulswtich));
                        }
                        else
                        {
                            // From here on, DeactivateCube is closed before validation, so invalid
                            // hours close it and leave only the alert.
                            await PopupNavigation.Instance.PopAsync();

                            // With NextManula false, the text must parse as a whole number from 1
                            // to 24. For example, "30" gives the range alert, "1.5" or "abc" fail
                            // int.TryParse and give the numbers alert, and "8" is saved. When
                            // NextManula is true, none of these checks apply.
                            if (NextManula == false && int.TryParse(SwitchHours, out _) == true && (Convert.ToDouble(SwitchHours) > 24 || Convert.ToDouble(SwitchHours) < 1))
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.hoursbetween));
                            }
                            else if (NextManula == false && int.TryParse(SwitchHours, out _) == false)
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.NumbersareAllowed));
                            }
                            else
                            {
                                IsBusy = true;
                                LoadingText = AppResources.Pleasewait;
                                // isDeviceEnable is always sent as true. When NextManula is true
                                // and SwitchHours does not parse, DeviceHours is sent as 0.
                                var saveResult = await webServiceManager.DeviceOnOffConfigration(new DeviceSwitchOffReq
                                {
                                    isDeviceEnable = true,
                                    DeviceId = Data.device_idx,
                                    DeviceHours = int.TryParse(SwitchHours, out int hours) ? hours : 0,
                                    IsDevicePermanentOff = NextManula
                                });
                                IsBusy = false;

                                if (saveResult.ErrorCode == 0)
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.Configrationsavesuccessfully));
                                }
                                else
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, saveResult.ErrorMessage));
                                }
                            }
                        }
                    }, result.Data?.DeviceHours.ToString(), result.Data?.IsDevicePermanentOff, async () =>
                    {
                        // The cancel path asks for confirmation first. PopAllAsync then closes
                        // both the confirm popup and DeactivateCube.
                        await PopupNavigation.Instance.PushAsync(new NewConfirmPopup(AppResources.Confirmation, AppResources.cancelthisoffconfiguration, async () =>
                        {
                            await PopupNavigation.Instance.PopAllAsync();


                            IsBusy = true;
                            LoadingText = AppResources.Pleasewait;
                            // result.Data is captured from the fetch above, so the cancel uses the
                            // AppConfig_idx loaded when the popup opened.
                            var cancelResult = await webServiceManager.CancelDeviceOffConfigration(result.Data.AppConfig_idx);
                            IsBusy = false;

                            if (cancelResult.ErrorCode == 0)
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Success, AppResources.Switchoffconfigurationcancel));
                            }
                            else
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, cancelResult.ErrorMessage));
                            }
                        }));
                    }, TimeStart, SwitchRemainingTime));

                }
            }
            catch (Exception e)
            {
                // Clears any busy overlay the failed request left on before the message is shown.
                IsBusy = false;
                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, e.Message));
            }
            finally
            {
                CanExecute = true;
            }
        }

        /// <summary>
        /// Fetches the cube's current configuration and shows each feature flag as a row with a
        /// colour and an icon. BeginInvokeOnMainThread only queues the work. The finally block
        /// therefore re-enables the commands right after queuing, and exceptions inside the queued
        /// lambda do not reach this catch.
        /// </summary>
        private void GetCurrentConfiguration(object obj)
        {
            try
            {
                CanExecute = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var Data = obj as CubeListModel;
                    IsBusy = true;
                    LoadingText = AppResources.Pleasewait;
                    var result = await webServiceManager.CurrentConfiguration(Data.device_idx);
                    IsBusy = false;

                    if (result.ErrorCode == 0)
                    {
                        // Each row maps one boolean from result.Data: true gives #008000 (green)
                        // and the first glyph, and false gives #FF0000 (red) and the second. The
                        // rows appear in the popup in this order.
                        var items = new List<Items>()
                        {
                            new Items()
                            {
                                Item = AppResources.Camera,
                                Color = result.Data.chkCamera ? "#008000" : "#FF0000",
                                Icon = result.Data.chkCamera ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                Item = AppResources.PIR,
                                Color = result.Data.chkMovementSensonPIR ? "#008000" : "#FF0000",
                                Icon = result.Data.chkMovementSensonPIR ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                Item = AppResources.Shock,
                                Color = result.Data.chkShockSensor ? "#008000" : "#FF0000",
                                Icon = result.Data.chkShockSensor ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                Item = AppResources.Temp,
                                Color = result.Data.chkTemperatureRange ? "#008000" : "#FF0000",
                                Icon = result.Data.chkTemperatureRange ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                Item = AppResources.GPS,
                                Color = result.Data.chkGPS ? "#008000" : "#FF0000",
                                Icon = result.Data.chkGPS ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                Item = AppResources.ForcedAlert,
                                Color = result.Data.chkForcedAlert ? "#008000" : "#FF0000",
                                Icon = result.Data.chkForcedAlert ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                Item = AppResources.LCD,
                                Color = result.Data.chkDeviceLCDDisplayMode ? "#008000" : "#FF0000",
                                Icon = result.Data.chkDeviceLCDDisplayMode ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                Item = AppResources.Sounder,
                                Color = result.Data.chkSounder ? "#008000" : "#FF0000",
                                Icon = result.Data.chkSounder ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                 Item = AppResources.Switchoff,
                                Color = result.Data.chkSwitchOffAlerts ? "#008000" : "#FF0000",
                                Icon = result.Data.chkSwitchOffAlerts ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                Item = AppResources.Schedule,
                                Color = result.Data.chkActiveTime ? "#008000" : "#FF0000",
                                Icon = result.Data.chkActiveTime ? "\uF521" : "\uF522"
                            },

                            new Items()
                            {
                                Item = AppResources.SwitchAlert,
                                Color = result.Data.chkSwitchOnAlerts ? "#008000" : "#FF0000",
                                Icon = result.Data.chkSwitchOnAlerts ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                Item = AppResources.Batch,
                                Color = result.Data.chkBatchAlertUpload ? "#008000" : "#FF0000",
                                Icon = result.Data.chkBatchAlertUpload ? "\uF521" : "\uF522"
                            },
                            new Items()
                            {
                                Item = AppResources.Blutooth,
                                Color = result.Data.chkBluetoothLowEnergy ? "#008000" : "#FF0000",
                                Icon = result.Data.chkBluetoothLowEnergy ? "\uF521" : "\uF522"
                            },
                        };
                        // The header is the resource label followed by strcfg_changed from the
                        // reply.
                        await PopupNavigation.Instance.PushAsync(new CurrentConfiguration(items, AppResources.LatestConfigurationat + result.Data.strcfg_changed));
                    }
                    else
                    {
                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage));
                    }
                });
            }
            catch (Exception)
            {

            }
            finally
            {
                CanExecute = true;
            }
        }

        /// <summary>
        /// Assigned once in the constructor; the setter is public but unused here.
        /// </summary>
        public DelegateCommand<CubeListModel> CurrentConfiguration { get; set; }

        public DelegateCommand<CubeListModel> Switchoff { get; set; }

        public DelegateCommand<CubeListModel> LinkTag { get; set; }

        /// <summary>
        /// The getter builds a new command on each read, and its predicate reads CanExecute. It
        /// opens the profile list from ConfigurationList. Picking a profile id x asks for
        /// confirmation, then sends ChangeConfiguration and reloads the cube list on success.
        /// </summary>
        public DelegateCommand<CubeListModel> Configuration
        {
            get
            {
                return new DelegateCommand<CubeListModel>((y) =>
                {
                    try
                    {
                        CanExecute = false;
                        // IsBusy is set here and again in the queued work. It is cleared once the
                        // list popup has been pushed, not when a profile is chosen.
                        IsBusy = true;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var Data = y;
                            IsBusy = true;
                            // ConfigurationList holds whatever GetCubeList last stored, and is
                            // null if that fetch failed or has not yet completed.
                            await PopupNavigation.Instance.PushAsync(new ConfigurationListPopup(ConfigurationList, async (int x) =>
                            {
                                await PopupNavigation.Instance.PushAsync(new CubeConfirmPopup(async () =>
                                {
                                    await PopupNavigation.Instance.PopAllAsync();
                                    IsBusy = true;
                                    LoadingText = AppResources.Pleasewait;
                                    var result = await webServiceManager.ChangeConfiguration(new SaveConfigsetting

                                    {
                                        datetime = DateTime.Now.ToString("dd-MMM-yyyy hh:mm tt"),
                                        profileid = x,
                                        deviceid = Data.device_idx,
                                    });
                                    IsBusy = false;

                                    if (result.ErrorCode == 0)
                                    {
                                        // The reload runs before the success alert, so the list
                                        // already reflects the new profile when the alert appears.
                                        // GetCubeList shows its own alerts if it fails.
                                        await GetCubeList();
                                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.Configrationchangedsuccessfully));
                                    }
                                    else
                                    {
                                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage));
                                    }
                                }));
                            }));
                            IsBusy = false;

                        });
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        // Runs right after the work is queued, not after the popups close.
                        CanExecute = true;
                    }

                }, (x) => CanExecute);
            }
        }


        /// <summary>
        /// Backing field for CubeList, replaced as a whole by GetCubeList.
        /// </summary>
        private ObservableCollection<CubeListModel> _CubeList;
        public ObservableCollection<CubeListModel> CubeList
        {
            get
            {
                return _CubeList;
            }
            set
            {
                // SetProperty raises change notification, so the bound list refreshes when a new
                // collection is assigned.
                SetProperty(ref _CubeList, value);
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification; it is read only when the
        /// Configuration command builds its popup.
        /// </summary>
        public ObservableCollection<ConfigurationList> ConfigurationList { get; private set; }

        /// <summary>
        /// Starts as true and raises change notification through SetProperty.
        /// </summary>
        bool _IsEnable = true;
        public bool IsEnable
        {
            get { return _IsEnable; }
            set { SetProperty(ref _IsEnable, value); }
        }

        /// <summary>
        /// Loads up to 100 cubes from page 0, then the configuration profiles for the stored user,
        /// one after the other. Each reply is handled separately, so a failed cube list still lets
        /// the profiles load, and each failure shows its own alert.
        /// </summary>
        async Task GetCubeList()
        {


            try
            {
                int userid = Preferences.Get("UserID", 0);
                IsBusy = true;
                LoadingText = AppResources.Pleasewait;
                var result = await webServiceManager.GetCubeList(new FilterData() { PageNo = 0, RecordPerPage = 100, UserID = userid });
                // Profiles are requested with the user id passed as a string.
                var resultConfiguration = await webServiceManager.FetchConfigurationList(userid.ToString());
                IsBusy = false;
                if (result.ErrorCode == 0)
                {
                    CubeList = result.Data;

                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage));
                }
                if (resultConfiguration.ErrorCode == 0)
                {
                    ConfigurationList = resultConfiguration.Data;
                    return;
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, resultConfiguration.ErrorMessage));
                }


            }
            catch (Exception e)
            {
                // Exceptions from either request land here; the message is written to the console
                // and shown in an alert.
                Console.WriteLine(e.Message);
                IsBusy = false;
                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, e.Message));
            }
        }


        /// <summary>
        /// Prism calls Initialize when the page is navigated to. Because the method is async void,
        /// navigation does not wait for the list to load.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            await GetCubeList();
        }
    }
}
