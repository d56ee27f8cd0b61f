/*
 * Shows one alert passed in through navigation and offers actions on it. Initialize takes the
 * AlertModel under "Sender", builds display text and flags from it, and starts a one-second
 * countdown of the wake window. Several getters (CameraDisable, GpsIcon, CubeName, AwiakTime,
 * ImageUrl) recompute from the current alert on each read, and some also set companion text and
 * visibility flags as they go. The commands share the base CanExecute flag; they open popups,
 * navigate to map and image pages, call the web service to change a device configuration or
 * escalate the alert, and share text or a downloaded image. The stored "RoleID" preference decides
 * whether the configuration list is fetched and when the notify action is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Helpers;
using rentaLix.Model;
using rentaLix.Popup.CubePopup;
using rentaLix.ServiceConfiguration;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
    public class AlertDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Created in the constructor and used for three calls: fetching the configuration list,
        /// applying a configuration and sending the alert to an agent.
        /// </summary>
        private readonly WebServiceManager webServiceManager;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Defaults to true, so roles other than User and Owner leave it visible without fetching a
        /// configuration list.
        /// </summary>
        bool _IsCubeVisible = true;
        public bool IsCubeVisible
        {
            get => _IsCubeVisible;
            set => SetProperty(ref _IsCubeVisible, value);
        }
        /// <summary>
        /// True only when the alert type is BLUETOOTH or Lora; SlaveDATA holds the split names only
        /// in that case.
        /// </summary>
        bool _Isble;
        public bool Isble
        {
            get => _Isble;
            set => SetProperty(ref _Isble, value);
        }
        /// <summary>
        /// Starts as a 20-element array of nulls. For Bluetooth and Lora alerts it is replaced by
        /// SlaveFriendlyName split on ';', so "a;b" gives two entries and a null name gives null.
        /// </summary>
        string[] _SlaveDATA;
        public string[] SlaveDATA
        {
            get => _SlaveDATA;
            set => SetProperty(ref _SlaveDATA, value);
        }
        public AlertDetailViewModel(INavigationService navigationService) : base(navigationService)
        {
            webServiceManager = new WebServiceManager();
            _navigationService = navigationService;
            // Both checks read "RoleID" with a default of 0. For an Owner, GetCubeList only queues
            // its work on the main thread, so ConfigurationList can still be null when the
            // constructor returns.
            if (Preferences.Get("RoleID", 0) == (int)Role.User)
            {
                IsCubeVisible = false;
            }
            else if (Preferences.Get("RoleID", 0) == (int)Role.Owner)
            {
                GetCubeList();
                IsCubeVisible = true;
            }
            SlaveDATA=new string[20];
        }
        public override void Initialize(INavigationParameters parameters)
        {
            // With no parameters nothing is set and no countdown starts. Otherwise
            // AlertDetailsModel.Sleep is read without a null check, so "Sender" must hold an
            // AlertModel.
            if (parameters.Count != 0)
            {
                AlertDetailsModel = parameters["Sender"] as AlertModel;
                // These assignments raise change notifications for GpsIcon, CameraDisable, AwiakTime
                // and CubeName, so bound views re-read getters that are computed from the new alert.
                // They must run after AlertDetailsModel is set.
                GpsIcon = CameraDisable = AwiakTime = "";
                CubeName = "";
                // Only exactly 1 takes the singular, so 0 gives "0 minutes" and 2 gives "2
                // minutes".
                if (AlertDetailsModel.Sleep == 1)
                {
                    Sleep = AlertDetailsModel.Sleep.ToString() + " "+"minute";
                }
                else
                {
                    Sleep = AlertDetailsModel.Sleep.ToString() + " "+"minutes";
                }
                // For a User the notify action is offered while EscalateByTime is null. For other
                // roles it needs EscalateTo to be null and EscalateToAgentID to be set.
                if (Preferences.Get("RoleID", 0) == (int)Role.User)
                {
                    IsNotifiyAgent = (AlertDetailsModel?.EscalateByTime) == null ? true : false;
                }
                else
                {
                    IsNotifiyAgent = AlertDetailsModel?.EscalateTo == null && AlertDetailsModel?.EscalateToAgentID != null ? true : false;
                }
                if (AlertDetailsModel.alert_type == (int)SENSOR_TYPE.BLUETOOTH || AlertDetailsModel.alert_type == (int)SENSOR_TYPE.Lora)
                {
                    SlaveDATA = AlertDetailsModel.SlaveFriendlyName?.Split(';');
                    Isble = true;
                }
                else
                {
                    Isble=false;
                }
                // Runs last because it reads DeviceDate and WakeTime from the alert that was just
                // stored.
                Countdownstart();
            }
        }
        /// <summary>
        /// Filled by GetCubeList only for owners and handed to the configuration popup by
        /// ChangeCubeCommand. The private auto setter raises no change notification.
        /// </summary>
        public ObservableCollection<ConfigurationList> ConfigurationList
        {
            get; private set;
        }
        string _CameraDisableText;
        /// <summary>
        /// Set only as a side effect of reading CameraDisable.
        /// </summary>
        public string CameraDisableText
        {
            get => _CameraDisableText;
            set => SetProperty(ref _CameraDisableText, value);
        }

        string _CameraDisable;
        public string CameraDisable
        {
            // The getter decides the image state on each read: image_id true gives the image
            // state, otherwise Camera_Enable picks between "No Image" and "Camera Disabled".
            // IsImage and IsDefaltImage are always set opposite to each other. A value passed to
            // the setter survives only while no alert is loaded, because the getter overwrites the
            // field once one is.
            get
            {
                if (AlertDetailsModel != null)
                {
                    if (AlertDetailsModel.image_id == true)
                    {
                        CameraDisableText = "Image";
                        _CameraDisable = "\uf2e9";
                        IsImage = true;
                        IsDefaltImage = false;
                    }
                    else
                    {
                        IsImage = false;
                        IsDefaltImage = true;
                        if (AlertDetailsModel.Camera_Enable == true)
                        {
                            CameraDisableText = "No Image";
                            _CameraDisable = "\uf82a";
                        }
                        else
                        {
                            CameraDisableText = "Camera Disabled";
                            _CameraDisable = "\uf5df";
                        }
                    }
                }
                return _CameraDisable;
            }
            set => SetProperty(ref _CameraDisable, value);
        }

        AlertModel _AlertDetailsModel;
        public AlertModel AlertDetailsModel
        {
            get => _AlertDetailsModel;
            set => SetProperty(ref _AlertDetailsModel, value);
        }

        string _Sleep;
        /// <summary>
        /// Holds the text built in Initialize from the alert's Sleep minutes.
        /// </summary>
        public string Sleep
        {
            get => _Sleep;
            set => SetProperty(ref _Sleep, value);
        }
        bool _IsNotifiyAgent;
        /// <summary>
        /// NotifyCommand also clears it after a successful send made by a User.
        /// </summary>
        public bool IsNotifiyAgent
        {
            get => _IsNotifiyAgent;
            set => SetProperty(ref _IsNotifiyAgent, value);
        }
        /// <summary>
        /// Defaults to true so the placeholder shows before any alert is loaded. CameraDisable
        /// flips it.
        /// </summary>
        bool _IsDefaltImage = true;
        public bool IsDefaltImage
        {
            get => _IsDefaltImage;
            set => SetProperty(ref _IsDefaltImage, value);
        }
        /// <summary>
        /// Defaults to true for the same reason. GpsIcon flips it.
        /// </summary>
        bool _IsDefaltGPS = true;
        public bool IsDefaltGPS
        {
            get => _IsDefaltGPS;
            set => SetProperty(ref _IsDefaltGPS, value);
        }
        bool _IsImage;
        public bool IsImage
        {
            get => _IsImage;
            set => SetProperty(ref _IsImage, value);
        }
        bool _IsGPS;
        public bool IsGPS
        {
            get => _IsGPS;
            set => SetProperty(ref _IsGPS, value);
        }
        string _CubeName;
        public string CubeName
        {
            // The getter ignores _CubeName and always builds "(serial) name". For example, serial
            // "123" and FriendlyName "Door" give "(123) Door", and with no alert it yields "() ".
            get => "("+AlertDetailsModel?.serial_no+") " + AlertDetailsModel?.FriendlyName;
            set => SetProperty(ref _CubeName, value);
        }
        string _GPSText;
        public string GPSText
        {
            get => _GPSText;
            set => SetProperty(ref _GPSText, value);
        }
        string _AwiakTime;
        public string AwiakTime
        {
            // Converts WakeTime from minutes to seconds: 3 gives "180 sec". A null alert makes the
            // int? null, which concatenates as empty and gives " sec".
            get => _AwiakTime=AlertDetailsModel?.WakeTime*60+" "+"sec";
            set => SetProperty(ref _AwiakTime, value);
        }
        string _CountDown;
        public string CountDown
        {
            // Rewritten once a second by the timer in Countdownstart.
            get => _CountDown;
            set => SetProperty(ref _CountDown, value);
        }
        bool _IsAwiakTime;
        /// <summary>
        /// Set in Countdownstart: true only when the remaining time passes the range check.
        /// </summary>
        public bool IsAwiakTime
        {
            get => _IsAwiakTime;
            set => SetProperty(ref _IsAwiakTime, value);
        }
        string _GpsIcon;
        public string GpsIcon
        {
            get
            {
                // A lat and lang that are both 0 count as no position. Gps_enable then only
                // chooses the label, and both branches use the same glyph. Any other pair gives
                // the map state. IsGPS and IsDefaltGPS are always set opposite to each other.
                if (AlertDetailsModel != null)
                {
                    if (AlertDetailsModel.lat == 0 && AlertDetailsModel.lang == 0)
                    {
                        IsGPS = false;
                        IsDefaltGPS = true;
                        if (AlertDetailsModel.Gps_enable == false)
                        {
                            GPSText = "GPS Disabled";
                            _GpsIcon = "\udb80\udf28";
                        }
                        else
                        {
                            GPSText = "No GPS";
                            _GpsIcon = "\udb80\udf28";
                        }
                    }
                    else
                    {
                        IsGPS = true;
                        IsDefaltGPS = false;
                        GPSText = "Map";
                        _GpsIcon = "\udb80\udf27";
                    }
                }
                return _GpsIcon;
            }
            set => SetProperty(ref _GpsIcon, value);
        }
        UriImageSource _ImageUrl;
        public UriImageSource ImageUrl
        {
            // Each read builds a new UriImageSource whose URI carries "alert_" plus alertlog_idx
            // and the current time after "&v", so two reads give different URIs. For example,
            // alertlog_idx 42 gives "id=alert_42&v" followed by the timestamp. The getter needs
            // AlertDetailsModel to be non-null.
            get => _ImageUrl = new UriImageSource { Uri = new Uri(Constants.ImageUrl + "dornetor/common/RenderImage?id=" + "alert_" + AlertDetailsModel.alertlog_idx + "&v" + DateTime.Now.ToString()), CachingEnabled = true };
            set => SetProperty(ref _ImageUrl, value);
        }
        private void GetCubeList()
        {
            // The whole fetch runs on the main thread. It uses the "UserID" preference (default 0)
            // as the user id. ErrorCode 0 stores the list; any other code shows the server's
            // ErrorMessage in a popup.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var saveid = Preferences.Get("UserID", 0);
                IsBusy = true;
                LoadingText = AppResources.Loadingalert;
                var response = await webServiceManager.FetchConfigurationList(saveid.ToString());
                IsBusy = false;
                if (response.ErrorCode == 0)
                {
                    ConfigurationList = response.Data;
                }
                else
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, response.ErrorMessage), true);
                }
            });
        }
        async Task<string> GetImagePath()
        {
            // Downloads from a fresh ImageUrl URI and saves the bytes under "AlertImage.jpg".
            // IsBusy is cleared here only on success; when the download or save throws,
            // ShareCommand's catch resets it.
            IsBusy = true;
            LoadingText = AppResources.Pleasewait;
            var imagePath = CommanHelper.SaveTempPicture("AlertImage.jpg", await CommanHelper.DownloadImage(ImageUrl.Uri));
            IsBusy = false;
            return imagePath;
        }
        public DelegateCommand ChangeCubeCommand
        {
            get
            {
                // A new command is built on every read of the property.
                return new DelegateCommand(() =>
                {
                    try
                    {
                        CanExecute = false;
                        // The popup chain is only queued here and not awaited, so finally sets
                        // CanExecute back to true almost at once, and the try/catch covers only
                        // the queuing. Flow: the user picks profile x, confirms, PopAllAsync
                        // closes both popups, and ChangeConfiguration sends x, the alert's
                        // device_idx and the local time as "dd-MMM-yyyy hh:mm tt".
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ConfigurationListPopup(ConfigurationList, async (x) =>
                            {
                                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new NewConfirmPopup(AppResources.Confirmation, AppResources.applythisconfiguration + '\n' + AppResources.Allthependingchanges, async () =>
                                {
                                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
                                    IsBusy = true;
                                    LoadingText = AppResources.Pleasewait;
                                    var response = await webServiceManager.ChangeConfiguration(new SaveConfigsetting { datetime = DateTime.Now.ToString("dd-MMM-yyyy hh:mm tt"), profileid = x, deviceid = AlertDetailsModel.device_idx });
                                    IsBusy = false;
                                    if (response.ErrorCode == 0)
                                    {
                                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.Configrationchangedsuccessfully), true);
                                    }
                                    else
                                    {
                                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, response.ErrorMessage), true);
                                    }
                                }));
                            }));
                        });
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        CanExecute = true;
                    }
                }, () =>
                {
                    return CanExecute;
                });
            }
        }
        public DelegateCommand MapCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        CanExecute = false;
                        // Navigation happens only when both coordinates are non-zero.
                        // NavigateAsync is not awaited, so finally runs before the map page opens.
                        if (AlertDetailsModel.lat != 0 && AlertDetailsModel.lang != 0)
                        {
                            var navigationParams = new NavigationParameters();
                            navigationParams.Add("lat", AlertDetailsModel.lat);
                            navigationParams.Add("lang", AlertDetailsModel.lang);
                            _navigationService.NavigateAsync("MapPage", navigationParams);
                        }
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        CanExecute = true;
                    }
                }, () =>
                {
                    return CanExecute;
                });
            }
        }
        public DelegateCommand ShareCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        CanExecute = false;
                        // Built when the command runs, as three lines: owner and address, the two
                        // phone numbers, then device name, serial, alert type and device date. For
                        // example: "Owner,Line1 Line2", "M1 M2", "Alert Device: Door/ sn 123".
                        var Body = AlertDetailsModel.OwnerFullName + "," + AlertDetailsModel.AddressLine1 + " " + AlertDetailsModel.AddressLine2 + "\n" + AlertDetailsModel.Mobile1 + " " + AlertDetailsModel.Mobile2 + "\nAlert Device: " + AlertDetailsModel.FriendlyName + "/ sn " + AlertDetailsModel.serial_no + "\nType: " + AlertDetailsModel.AlertType + ", " + AlertDetailsModel.strDeviceDate;
                        // Awaiting PushAsync returns once the options popup is shown, so finally
                        // clears CanExecute before the user chooses. The choice is matched against
                        // the EscalateAlertDetails text, and any other choice takes the image
                        // path.
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ConfirmAsync(AppResources.EscalateOption, new List<string> { AppResources.EscalateAlertDetails, AppResources.AlertImage }, async (y) => {
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                            if (y == AppResources.EscalateAlertDetails)
                            {
                                
                                await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
                                {
                                    Subject = AppResources.AlertDetails,
                                    Text = Body
                                });
                            }
                            else
                            {
                                try
                                {
                                    var imagePath = await GetImagePath();
                                    await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                                    {
                                        Title = AppResources.AlertImage,
                                        File = new ShareFile(imagePath)
                                    });
                                }
                                catch (Exception e)
                                {
                                    IsBusy = false;
                                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, e.Message), true);
                                }
                            }
                        }), true);
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        CanExecute = true;
                    }
                }, () =>
                {
                    return CanExecute;
                });
            }
        }
        public DelegateCommand ImageCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        CanExecute = false;
                        // Opens the image page only when the alert has an image. It passes a
                        // freshly built ImageUrl, so the page gets a URI with a new timestamp.
                        if (AlertDetailsModel.image_id == true)
                        {
                            var navigationParams = new NavigationParameters();
                            navigationParams.Add("Image", ImageUrl);
                            _navigationService.NavigateAsync("ImagePage", navigationParams);
                        }
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        CanExecute = true;
                    }
                }, () =>
                {
                    return CanExecute;
                });
            }
        }
        public DelegateCommand NotifyCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        CanExecute = false;
                        // The request runs only after the user confirms in the popup. It sends the
                        // alert's alertlog_idx with the local time formatted "dd-MMM-yyyy hh:mm:ss
                        // tttt".
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new NewConfirmPopup(AppResources.Confirmation, AppResources.sendthisalerttoagent, async () =>
                        {
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                            IsBusy = true;
                            LoadingText = AppResources.Sendingalert;
                            var response = await webServiceManager.AlertToAgent(DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tttt"), AlertDetailsModel.alertlog_idx);
                            IsBusy = false;
                            if (response.ErrorCode == 0)
                            {
                                // Only for a User does success hide the action and store
                                // "IsNotifiyAgent" as true. Other roles keep the action shown and
                                // can send again.
                                if (Preferences.Get("RoleID", 0) == (int)Role.User)
                                {
                                    IsNotifiyAgent = false;
                                    Preferences.Set("IsNotifiyAgent", true);
                                }
                                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Information, AppResources.successfullysenttotheagent), true);
                            }
                            else
                            {
                                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, response.ErrorMessage), true);
                            }
                        }), true);
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        CanExecute = true;
                    }
                }, () =>
                {
                    return CanExecute;
                });
            }
        }
        public void Countdownstart()
        {
            // The countdown takes the device date as the start of the wake window. The elapsed
            // time is subtracted in whole minutes; the seconds are dropped. For example, WakeTime 3
            // gives 180 seconds, and an elapsed time of 2 min 40 s removes 120, leaving 60.
            DateTime deviceDate = Convert.ToDateTime(AlertDetailsModel?.DeviceDate);

            int? CountDownTime = AlertDetailsModel?.WakeTime * 60;
            TimeSpan span = (DateTime.Now - deviceDate);

            // A null WakeTime converts to 0, so the counter is 0 minus the elapsed minutes in
            // seconds. It only passes the range check within the first minute.
            var NewCounter = (Convert.ToInt32(CountDownTime)) - (Convert.ToInt32(Math.Floor(span.TotalMinutes) * 60));
            // The counter must lie between 0 and the full wake time. A device date 30 s in the
            // future gives TotalMinutes -0.5, which floors to -1, so with WakeTime 3 the counter
            // is 180 + 60 = 240; that is over 180, so it is rejected.
            if (NewCounter >= 0 && Convert.ToInt32(CountDownTime) >= NewCounter)
            {
                CountDownTime = NewCounter;
                IsAwiakTime = true;
            }
            else
            {
                IsAwiakTime = false;
                return;
            }
            // Each tick decrements the captured counter and writes it, so a start of 60 first
            // shows "59 Secs" after one second and stops after writing "0 Secs". Each call to
            // Initialize with parameters starts a timer of its own.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (CountDownTime > 0)
                {
                    CountDownTime = CountDownTime - 1;
                    CountDown = CountDownTime + " Secs";
                    return true;
                }
                else
                {
                    return false;
                }
            });
        }
        public DelegateCommand DisplayAlertMap
        {
            get
            {
                // Unlike the other commands this one does not use CanExecute. It does nothing when
                // no alert is loaded; otherwise it passes alertlog_idx under "Alertlog_id" to the
                // "AlertMap" page.
                return new DelegateCommand(async () =>
                {
                    if (AlertDetailsModel != null)
                    {
                        var navigationParams = new NavigationParameters();
                        navigationParams.Add("Alertlog_id", AlertDetailsModel.alertlog_idx);
                        await _navigationService.NavigateAsync("AlertMap", navigationParams);
                    }
                });
            }
        }
    }
}
