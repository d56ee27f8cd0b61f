/*
 * Shows the signed-in user's alerts, loaded from WebServiceManager.GetAlertList 20 at a time and
 * filtered by the device id kept in Preferences under "DeviceId". The constructor resets that id
 * to 0 and starts the first load. The cube picker and CubeChnageCommand write the id, and GetList
 * reads it. The delete commands confirm through a popup, call DeleteAlert, and on success clear
 * the list and reload from page 0. ItemCommand records the tapped alert in AlertIdx before opening
 * AlertDetailPage, and OnNavigatedTo uses that id on return. CanExecute, shared with the base
 * class, keeps the delete and item commands from running while one of them is in progress.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Helpers;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using rentaLix.Views;
using Xamarin.Essentials;
using System.Windows.Input;

namespace rentaLix.ViewModels
{
    public class AlertListViewModel : ViewModelBase
    {
        private ObservableCollection<CubeListModel> _CubeList;
        /// <summary>
        /// Starts on the AllCube label, which matches the DeviceId of 0 that the constructor
        /// stores.
        /// </summary>
        private string _CubeType = AppResources.AllCube;
        private bool _IsCube;
        private ObservableCollection<AlertModel> _AlertList;

        private readonly INavigationService _navigationService;

        private readonly WebServiceManager webServiceManager;
        /// <summary>
        /// Each read builds a new Command that fetches page 0 with up to 100 cubes for the stored
        /// UserID, replaces CubeList and opens the picker through IsCube; on an exception only the
        /// message is logged and the picker stays closed.
        /// </summary>
        public ICommand CubeTypeCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        var res = await webServiceManager.GetCubeList(new FilterData
                        {
                            PageNo = 0,
                            RecordPerPage = 100,
                            UserID = Preferences.Get("UserID", default(int))
                        });
                        CubeList = res.Data;
                        // The added entry uses device_idx 0 with the AllCube name, so choosing it
                        // returns to the same filter the constructor starts with.
                        CubeList.Insert(0, new CubeListModel { device_idx = 0, FriendlyName = AppResources.AllCube });
                        IsCube = true;


                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }


                });
            }
        }

        /// <summary>
        /// Closes the picker first, stores the chosen device id, resets paging and clears the list
        /// before reloading; CubeType changes only after GetList has been awaited. A null selection
        /// throws at x.device_idx, which is logged after the picker is already closed.
        /// </summary>
        public ICommand CubeChnageCommand
        {
            get
            {
                return new Command<CubeListModel>(async (x) =>
                {
                    try
                    {
                        CubeChnageCloseCommand?.Execute(null);
                        // GetList reads this preference, so it has to be written before the reload
                        // below.
                        Preferences.Set("DeviceId", x.device_idx);
                        PageIndex = 0;
                        // 19 is the same value _TotalCount is initialised with, so this returns
                        // the counter to its starting state.
                        TotalCount = 19;
                        AlertList.Clear();
                        await GetList();
                        CubeType = x.FriendlyName;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                });
            }
        }
        /// <summary>
        /// Only hides the picker; CubeChnageCommand runs it before applying a selection.
        /// </summary>
        public ICommand CubeChnageCloseCommand
        {
            get
            {
                return new Command(() =>
                {

                    IsCube = false;

                });
            }
        }

        public ObservableCollection<CubeListModel> CubeList
        {
            get => _CubeList;
            set => SetProperty(ref _CubeList, value);
        }
        public string CubeType
        {
            get => _CubeType;
            set => SetProperty(ref _CubeType, value);
        }
        public bool IsCube
        {
            get => _IsCube;
            set => SetProperty(ref _IsCube, value);
        }
        public ObservableCollection<AlertModel> AlertList
        {
            get => _AlertList;
            set => SetProperty(ref _AlertList, value);
        }
        public int PageIndex
        {
            get { return _PageIndex; }
            set { SetProperty(ref _PageIndex, value); }
        }
        public int TotalCount
        {
            get { return _TotalCount; }
            set { SetProperty(ref _TotalCount, value); }
        }
        public bool IsDelete
        {
            get { return _IsDelete; }
            set { SetProperty(ref _IsDelete, value); }
        }
        int _PageIndex;
        /// <summary>
        /// Every reset in this class writes this same 19 back.
        /// </summary>
        int _TotalCount = 19;
        bool _IsDelete;
        bool _IsRefresh;
        /// <summary>
        /// Both collections are created before GetList runs, because GetList adds to AlertList.
        /// DeviceId is set to 0 because Preferences persist, so a filter stored earlier would
        /// otherwise apply to the first load.
        /// </summary>
        public AlertListViewModel(INavigationService navigationService) : base(navigationService)
        {

            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();

            AlertList = new ObservableCollection<AlertModel>();
            Preferences.Set("DeviceId", 0);
            CubeList = new ObservableCollection<CubeListModel>();
            // Not awaited, so the constructor returns while the request is still running; IsBusy
            // shows the loading state in the meantime.
            GetList();
        }
        /// <summary>
        /// Requests the page at PageIndex (20 records) for the stored UserID and DeviceId and
        /// appends the results; a nonzero ErrorCode shows the server's ErrorMessage in a popup
        /// instead. Exceptions are only logged, and IsBusy is cleared in every case through
        /// finally.
        /// </summary>
        public async Task GetList()
        {
            try
            {
                IsBusy = true;
                LoadingText = AppResources.Loadingalert;
                var res = await webServiceManager.GetAlertList(new MyAlertInput
                {
                    PageIndex = PageIndex,
                    RecordPerPage = 20,
                    UserID = Preferences.Get("UserID", default(int)),
                    DeviceID = Preferences.Get("DeviceId", default(int))
                });
                if (res.ErrorCode == 0)
                {
                    // Items are appended and never replace existing ones, so every caller that
                    // restarts from page 0 clears AlertList first.
                    foreach (var item in res?.Data)
                    {
                        AlertList.Add(item);
                    }
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, res.ErrorMessage));
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }




        }
        /// <summary>
        /// Written by ItemCommand and read by OnNavigatedTo to find the alert that was last opened.
        /// </summary>
        public int AlertIdx { get; set; }
        public bool IsRefresh
        {
            get { return _IsRefresh; }
            set { SetProperty(ref _IsRefresh, value); }
        }
        /// <summary>
        /// Resets paging and clears the list, then starts GetList without awaiting it. IsRefresh is
        /// therefore set and cleared around the start of the call only; IsBusy, which GetList sets,
        /// covers the load itself.
        /// </summary>
        public DelegateCommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    PageIndex = 0;
                    TotalCount = 19;
                    IsRefresh = true;
                    AlertList.Clear();

                    GetList();
                    IsRefresh = false;

                });
            }
        }
        /// <summary>
        /// Runs the delete only from the confirmation callback. The callback gathers the ids of
        /// every checked alert and sends them in one DeleteAlert call. On success it leaves delete
        /// mode (IsDelete false) and reloads from page 0; on failure it shows the error under the
        /// Failed title.
        /// </summary>
        public DelegateCommand DeleteManyCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {

                        CanExecute = false;
                        await PopupNavigation.Instance.PushAsync(new NewConfirmPopup(AppResources.Confirmation, AppResources.wanttodelete,
                         async () =>
                          {
                              // The confirmation popup is removed first, and IsBusy then shows the
                              // Pleasewait text while the server call runs.
                              await PopupNavigation.Instance.PopAsync();
                              IsBusy = true;
                              LoadingText = AppResources.Pleasewait;
                              // Example: if alerts 5 and 9 are checked and 7 is not, the list is
                              // [5, 9].
                              var list = AlertList
                                      .Where(x => x.IsCheckBox == true).Select(y => y.alertlog_idx).ToList();
                              var res = await webServiceManager.DeleteAlert(list);
                              IsBusy = false;
                              if (res.ErrorCode == 0)
                              {
                                  IsDelete = false;
                                  PageIndex = 0;
                                  TotalCount = 19;
                                  AlertList.Clear();
                                  await GetList();
                              }
                              else
                              {
                                  await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, res.ErrorMessage));
                              }
                          }
                      ));



                    }
                    catch (Exception ex)
                    {

                    }
                    finally
                    {
                        CanExecute = true;
                    }
                }, () => CanExecute);
            }
        }
        /// <summary>
        /// A null argument is ignored. An alert whose IsDetailAvailable is false only shows a
        /// message. Any other alert is passed under "Sender" to AlertDetailPage. Exceptions are
        /// shown in a popup.
        /// </summary>
        public DelegateCommand<AlertModel> ItemCommand
        {
            get
            {
                return new DelegateCommand<AlertModel>(async (x) =>
                {
                    try
                    {
                        if (x == null) return;

                        // Set before the detail check, so AlertIdx tracks the last tapped alert
                        // even when no navigation follows.
                        AlertIdx = x.alertlog_idx;
                        if (!x.IsDetailAvailable)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.AlertDetails, AppResources.Alertdetailsnotavailable, AppResources.OK);

                            return;
                        }
                        // Restored in finally, which also runs when an earlier return leaves the
                        // try block.
                        CanExecute = false;

                        var param = new NavigationParameters
                        {
                            {"Sender",x }
                        };
                        await _navigationService.NavigateAsync("AlertDetailPage", param);
                    }
                    catch (Exception ex)
                    {
                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, ex.Message));
                    }
                    finally
                    {
                        CanExecute = true;
                    }
                }, (x) => CanExecute);
            }
        }
        /// <summary>
        /// When returning with the notify-agent flag set for role 31, stamps today's date on the
        /// alert last opened when the list holds it, and clears the flag so it applies only once.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (Preferences.Get("IsNotifiyAgent", default(bool)) && Preferences.Get("RoleID", default(int)) == (int)Role.User)
            {
                // AlertIdx may no longer be in AlertList (removed, or the list reloaded without
                // it yet); then nothing is stamped, and the flag is cleared all the same.
                var alert = AlertList.Where(a => a.alertlog_idx == AlertIdx).FirstOrDefault();
                if (alert != null)
                    alert.EscalateByTime = DateTime.Today;

                Preferences.Set("IsNotifiyAgent", false);
            }
        }
        /// <summary>
        /// Follows the same confirm, delete and reload flow as DeleteManyCommand, but for the
        /// single alert passed in. It uses the Deletingalerts loading text and titles its error
        /// popup Alert. On success IsDelete is left as it is.
        /// </summary>
        public DelegateCommand<AlertModel> DeleteCommand
        {
            get
            {
                return new DelegateCommand<AlertModel>(async (x) =>
                 {
                     try
                     {
                         CanExecute = false;
                         await PopupNavigation.Instance.PushAsync(new NewConfirmPopup(AppResources.Confirmation, AppResources.wanttodelete,
                          async () =>
                           {
                               await PopupNavigation.Instance.PopAsync();
                               IsBusy = true;
                               LoadingText = AppResources.Deletingalerts;
                               List<int> ids = new List<int>();
                               // DeleteAlert takes a list, so the single id is wrapped to use the
                               // same call as the bulk delete.
                               ids.Add(x.alertlog_idx);
                               var res = await webServiceManager.DeleteAlert(ids);
                               IsBusy = false;
                               if (res.ErrorCode != 0)
                               {
                                   await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, res.ErrorMessage));
                               }
                               else
                               {
                                   // Reloads from the first page only after the server reports success.
                                   PageIndex = 0;
                                   TotalCount = 19;
                                   AlertList.Clear();
                                   await GetList();
                               }
                           }
                       ));



                     }
                     catch (Exception ex)
                     {

                     }
                     finally
                     {
                         CanExecute = true;
                     }
                 }, (x) => CanExecute);
            }
        }

    }
}
