/*
 * Backs a support-message form: the user picks a subject code from a fixed list, optionally a cube
 * and a photo, types a description, and sends it all to the server as a SupportMessageModel.
 * Initialize uses the stored role to decide whether the cube list is fetched and shown.
 * GetCubeList fills cubeListModels and preselects the first entry, which the "cube" case of
 * SelectSubject then offers for change. Subject, Value, deviceId and picture are shared state: the
 * picker commands write them and SendCommand reads them. SendCommand's check relies on Subject
 * keeping its placeholder text until a subject is picked.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Helpers;
using rentaLix.Model;
using rentaLix.Popup;
using rentaLix.ServiceConfiguration;
using rentaLix.Views;
namespace rentaLix.ViewModels
{
   public class MessageSupportPageViewModel:ViewModelBase
    {
        /// <summary>
        /// Created in the constructor; every server call in this view model goes through it.
        /// </summary>
        readonly WebServiceManager webServiceManager;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Formatted once when the view model is built, so it shows when the page opened and is not
        /// refreshed later.
        /// </summary>
        private string date = DateTime.Now.ToString("dd-MMM-yyyy  HH:mm");
        public string Date { get => date; set { SetProperty(ref date, value); } }
        /// <summary>
        /// Both button colours start at the same default; CameraAndShotCommand turns the button for
        /// the source last used green and resets the other.
        /// </summary>
        private Xamarin.Forms.Color _BtnAddColor = Xamarin.Forms.Color.FromHex("#aba8dc");
        public Xamarin.Forms.Color BtnAddColor { get => _BtnAddColor; set { SetProperty(ref _BtnAddColor, value); } }

        private Xamarin.Forms.Color _BtnUseColor = Xamarin.Forms.Color.FromHex("#aba8dc");
        public Xamarin.Forms.Color BtnUseColor { get => _BtnUseColor; set { SetProperty(ref _BtnUseColor, value); } }


        /// <summary>
        /// Display name of the chosen cube; deviceId holds the matching id, and GetCubeList and the
        /// "cube" picker always set both together.
        /// </summary>
        private string _SelectCube;
        public string SelectCube { get { return _SelectCube; } set { SetProperty(ref _SelectCube, value); } }
        /// <summary>
        /// Starts as the localized placeholder text; SendCommand treats an unchanged placeholder as
        /// "no subject chosen".
        /// </summary>
        private string subject = AppResources.SelectSubject;
        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
               SetProperty(ref subject,value);
            }
        }
        /// <summary>
        /// IsSubject and IsDes are error flags set by SendCommand's checks; picking a subject
        /// clears IsSubject.
        /// </summary>
        private bool _IsSubject;
        public bool IsSubject { get { return _IsSubject; } set { SetProperty(ref _IsSubject, value); } }

        /// <summary>
        /// True only for users whose stored role is Owner, as set in Initialize.
        /// </summary>
        private bool _IsCube;
        public bool IsCube { get { return _IsCube; } set { SetProperty(ref _IsCube, value); } }


        private bool _IsDes;
        public bool IsDes { get { return _IsDes; } set { SetProperty(ref _IsDes, value); } }
      
        /// <summary>
        /// Uppercases only the first character and leaves the rest as typed, e.g. "my cube is
        /// offline" becomes "My cube is offline"; a one-character string is uppercased whole and
        /// null is returned as null.
        /// </summary>
        public string ToTitleCase(string str)
        {
            if (str == null)
            {
                return null;
            }

            if (str.Length > 1)
                return char.ToUpper(str[0]) + str.Substring(1);

            return str.ToUpper();
        }

        private string _Description;
        public string Description
        {
            get
            {
                // Reading the property also updates IsDes: whitespace-only text sets it, any other
                // text clears it, and a null value leaves it unchanged.
                if (_Description!=null)
                {
                    if (string.IsNullOrEmpty(_Description?.Trim()))
                    {
                        IsDes = true;
                    }
                    else
                    {
                        IsDes = false; 
                    }
                }
                // Callers, including SendCommand and the model sent to the server, get the
                // title-cased text, not the raw field.
                return ToTitleCase(_Description);
            }
            set
            {
              SetProperty(ref _Description,value);
            }
        }


        /// <summary>
        /// A new command is built on every read; the string parameter picks the action, "send" or
        /// "cancel", and any other value does nothing.
        /// </summary>
        public DelegateCommand<string> SendCommand
        {
            get
            {
                return new DelegateCommand<string>(async x =>
                {
                    switch (x)
                    {
                        case "send":
                            // Checking stops at the first failure and sets its flag, so no request
                            // is made until both a subject and a description are present.
                            if (Subject== AppResources.SelectSubject)
                            {
                                IsSubject = true;
                                return;
                            }
                            if (string.IsNullOrEmpty(Description?.Trim()))
                            {
                                IsDes = true;
                                return;
                            }
                            // picture is null when no photo was taken or chosen; Subject here is
                            // the numeric code in Value, not the Subject text, and CreatedBy falls
                            // back to 0 when no user id is stored.
                            var model = new SupportMessageModel()
                            {
                                BugPicture = picture,
                                Description = Description,
                                Subject = Value,
                                CreatedBy = Xamarin.Essentials.Preferences.Get("UserID",0),
                                SendDate = DateTime.Now,
                                CubeOrTagID = deviceId,
                                AppID=AppNames.dorneTor
                            };
                            IsBusy = true;
                            LoadingText = AppResources.Pleasewait;
                            var resp  = await webServiceManager.SupportMessage(model);
                               IsBusy = false;
                               // An ErrorCode of 0 means success: the confirmation popup is shown
                               // before going back; any other code keeps the user on the page and
                               // shows the server's message.
                               if (resp.ErrorCode==0)
                                {
                                   await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Success, "Thank you, we will respond as soon as possible."));

                                await _navigationService.GoBackAsync();
                                }
                                else
                                {
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, resp.ErrorMessage));
                                }
                         

                            break;
                        case "cancel":
                            // Leaves without sending or clearing anything.
                            await _navigationService.GoBackAsync();
                            break;

                    }

                });
            }
        }
        /// <summary>
        /// Numeric subject code parsed from the chosen item's Value, so "Cube" gives 1, "App" 2 and
        /// "feed-back" 3; it stays 0 until a subject is picked.
        /// </summary>
        public byte Value { get; set; }
        /// <summary>
        /// Id of the selected cube, sent as CubeOrTagID; it stays 0 if the cube list was never
        /// loaded.
        /// </summary>
        public int deviceId { get; set; }

        public DelegateCommand<string> SelectSubject
        {
            get
            {
                return new DelegateCommand<string>(async z =>
                {
                    switch (z)
                    {
                        case "subject":
                            // Fixed subject list; each Value must parse as a byte because the
                            // selection callback stores it with byte.Parse.
                            var listModel = new List<ItemModel>
                                {
                                new ItemModel()
                                {
                                    Text="Cube",
                                    Value="1"
                                 },
                                new ItemModel()
                                {
                                    Text="App",
                                    Value="2"
                                 },new ItemModel()
                                {
                                    Text="feed-back",
                                    Value="3"
                                 }
                            };

                            // The popup calls back with the selected item; the callback sets the
                            // visible Subject and the code in Value, and clears the
                            // missing-subject flag.
                            await PopupNavigation.Instance.PushAsync(new MessageListPopup(listModel, x =>
                            {
                                var subjectItem = x as ItemModel;
                                Subject = subjectItem.Text;
                                Value =byte.Parse(subjectItem.Value);
                                IsSubject = false;
                            },"Subject"), true);
                            break;
                        case "cube":
                            var cubeItems = new List<ItemModel>();
                            // With no loaded cubes the "cube" case opens nothing, so the
                            // preselected cube, if any, cannot be changed.
                            if (cubeListModels != null && cubeListModels.Count!=0)
                            {
                                foreach (var item in cubeListModels)
                                {
                                    // Each cube becomes a list item whose Value is the device id
                                    // as text, which is parsed back to an int when chosen.
                                    var data = new ItemModel()
                                    {
                                        Text = item.FriendlyName,
                                        Value = item.device_idx.ToString()
                                    };
                                    cubeItems.Add(data);
                                }
                                await PopupNavigation.Instance.PushAsync(new MessageListPopup(cubeItems, x =>
                                {
                                    var model = x as ItemModel;
                                    SelectCube = model.Text;
                                    deviceId = int.Parse(model.Value);
                                }, "Cube"), true);
                            }
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Image bytes attached to the next support message; each new capture replaces the previous
        /// one.
        /// </summary>
        byte[] picture;
        public DelegateCommand<string> CameraAndShotCommand
        {
            get
            {
                return new DelegateCommand<string>(async x =>
                {
                    try
                    {
                        switch (x)
                        {
                            case "camera":
                                // CameraService is called with false here and with true in the
                                // "shot" case; a null result leaves the picture and colours
                                // unchanged, and otherwise Item1 of the returned tuple is taken as
                                // the image bytes.
                                var cameraPhoto = await CommanHelper.CameraService(false);
                                if (cameraPhoto != null)
                                {
                                    picture = cameraPhoto.Item1;
                                    BtnAddColor = Xamarin.Forms.Color.Green;
                                    BtnUseColor = Xamarin.Forms.Color.FromHex("#aba8dc");
                                }
                                return;
                            case "shot":
                                var galleryPhoto = await CommanHelper.CameraService(true);
                                if (galleryPhoto != null)
                                {
                                    picture = galleryPhoto.Item1;
                                    // Only one button is highlighted at a time: the source that
                                    // supplied the current picture is green and the other is
                                    // reset.
                                    BtnUseColor = Xamarin.Forms.Color.Green;
                                    BtnAddColor = Xamarin.Forms.Color.FromHex("#aba8dc");
                                }
                                return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while capturing is only written to the console, and the
                        // picture stays as it was.
                        System.Console.WriteLine(ex.Message);
                    }
                });
            }
        }
     




        /// <summary>
        /// Stays null until GetCubeList receives a non-empty list.
        /// </summary>
        List<CubeListModel> cubeListModels;
        CubeListModel cubemodel;

        async Task GetCubeList()
        {
            var userId = Xamarin.Essentials.Preferences.Get("UserID", 0);
            IsBusy = true;
            LoadingText = AppResources.Pleasewait;
            // Asks for the first page of at most 100 cubes for the stored user; any cubes beyond
            // that are not loaded.
            var req = new FilterData() { PageNo = 0, RecordPerPage = 100, UserID= userId };
            var resp = await webServiceManager.GetCubeList(req);
            IsBusy = false;
            if (resp.ErrorCode == 0 )
            {
                // The first cube returned becomes the default choice, so a message can be sent
                // without opening the cube picker; an empty list leaves SelectCube and deviceId
                // unset.
                if (resp.Data.Count!=0)
                {
                    cubeListModels = new List<CubeListModel>(resp.Data);
                    cubemodel = resp.Data[0];
                    SelectCube = cubemodel.FriendlyName;
                    deviceId = cubemodel.device_idx;
                }
               

            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Failed, resp.ErrorMessage));
            }

        }

        public MessageSupportPageViewModel(INavigationService navigationService):base(navigationService)
        {
            webServiceManager = new WebServiceManager();
            _navigationService = navigationService;
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            // RoleID defaults to 0 when not stored; only an exact match with Role.Owner loads
            // cubes, and IsCube is set only after the list request has completed.
            if ((int)Role.Owner == Xamarin.Essentials.Preferences.Get("RoleID", 0))
            {
                await GetCubeList();
                IsCube = true;
            }
            else
            {
                IsCube = false;
            }
        }




    }


}
