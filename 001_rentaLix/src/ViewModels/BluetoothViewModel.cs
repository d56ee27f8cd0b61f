/*
 * The constructor takes the shared BLE adapter and starts Setup without awaiting it. Setup stops
 * early when Bluetooth is off or location permission is not granted. Otherwise it replaces the
 * discovery handler and starts a 10-second scan after a 2-second pause. The handler checks every
 * device the adapter has found so far against the name filter. RefreshCommand and ReloadCommand
 * each give the list a new collection and run Setup again, and Destroy detaches the handler.
 */
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using rentaLix.AppResource;
using rentaLix.DependencyServices;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Helpers;
using rentaLix.Model;

namespace rentaLix.ViewModels
{
    /// <summary>
    /// Scans for nearby Bluetooth LE devices whose name contains "dorneTor" and lists each name once.
    /// </summary>
    public class BluetoothViewModel : ViewModelBase
    {
        private string _Text;

        private bool _IsRefresh;

        private ObservableCollection<BluetoohModel> _BlutoothList;
        public string Text
        {
            get { return _Text; }
            set { SetProperty(ref _Text, value); }
        }
        public bool IsRefresh
        {
            get { return _IsRefresh; }
            set { SetProperty(ref _IsRefresh, value); }
        }
        public ObservableCollection<BluetoohModel> BlutoothList
        {
            get { return _BlutoothList; }
            set { SetProperty(ref _BlutoothList, value); }
        }




        private readonly IAdapter adapter;
        /// <summary>
        /// Keeps the last attached handler so Setup and Destroy can remove exactly that instance.
        /// </summary>
        private EventHandler<DeviceEventArgs> discovered;

        public BluetoothViewModel(INavigationService navigationService) : base(navigationService)
        {

            adapter = CrossBluetoothLE.Current.Adapter;
            BlutoothList = new ObservableCollection<BluetoohModel>();
            // Setup is not awaited, so IsRefresh is cleared as soon as Setup reaches its first
            // await.
            IsRefresh = true;
            Setup();
            IsRefresh = false;

        }

        private async Task Setup()
        {
            try
            {
                // This return still passes through finally, so an empty list also gets the
                // NotfoundanyuWatch text.
                if (!CrossBluetoothLE.Current.IsOn)
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.turnOnBluetooth));
                    return;
                }
                if (Device.RuntimePlatform == Device.Android)
                {
                    DependencyService.Get<ILocationPopUp>().LocationPopup();
                }
                // Without a granted status the scan never starts, and finally again sets the
                // not-found text if nothing is listed.
                var status = await CommanHelper.CheckAndRequestPermissionAsync(new Xamarin.Essentials.Permissions.LocationWhenInUse());
                if (status != PermissionStatus.Granted)
                {
                    return;
                }


                Text = AppResources.FindinguWatchdevice;
                // The timeout is in milliseconds, so a scan stops after 10 seconds.
                adapter.ScanTimeout = (10000);

                // The handler of an earlier call is removed first, so one handler runs per
                // discovery; the name check keeps the list free of duplicates.
                adapter.DeviceDiscovered -= discovered;
                adapter.DeviceDiscovered += discovered = (s, a) =>
                {

                    // ToList copies the adapter's list before looping, and every event rechecks
                    // all devices found so far, not only the one just reported.
                    foreach (var device in adapter.DiscoveredDevices.ToList())
                    {
                        // Contains here is case-sensitive. Example: "dorneTor-A" found twice and
                        // "Phone" once gives a single entry.
                        if (!string.IsNullOrEmpty(device.Name))
                            if (device.Name.Contains("dorneTor"))
                                if (!BlutoothList.Any(x => x.DeviceName == device.Name))
                                {
                                    BlutoothList.Add(new BluetoohModel
                                    {
                                        DeviceId=device.Id.ToString(),
                                        DeviceName = device.Name,
                                        DeviceMACAddress = device.Rssi.ToString(),
                                    });
                                }
                    }
                };
                await Task.Delay(2000);
                // A scan that is already running is not restarted; the new handler still receives
                // its discoveries.
                if (!adapter.IsScanning)
                {
                    await adapter.StartScanningForDevicesAsync();
                }
            }
            catch (Exception ex)
            {
                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, ex.Message));
            }
            finally
            {
                // Checked when Setup ends by any path, including a caught exception.
                if (BlutoothList.Count == 0)
                {
                    Text = AppResources.NotfoundanyuWatch;
                }
            }
        }


        public DelegateCommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    IsRefresh = true;
                    // A new collection is assigned instead of clearing the old one; the handler
                    // reads BlutoothList at each event, so later discoveries go into this new
                    // instance.
                    BlutoothList = new ObservableCollection<BluetoohModel>();
                    await Setup();
                    IsRefresh = false;
                });
            }
        }
        /// <summary>
        /// Does the same as RefreshCommand.
        /// </summary>
        public DelegateCommand ReloadCommand
        {
            get
            {
                return new DelegateCommand(async () =>
            {
                IsRefresh = true;
                BlutoothList = new ObservableCollection<BluetoohModel>();
                await Setup();
                IsRefresh = false;

            });
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            // Detaches the handler so discoveries after destruction no longer add to this view
            // model's list.
            adapter.DeviceDiscovered -= discovered;
        }
    }
}
