/*
 * Backs the compose-message view: the constructor starts loading the recipient list, AppearCommand
 * picks where the message will appear, and SendCommand or DraftCommand post a SentMailModel built
 * from the same fields. Initialize prefills title, body and date from a SentMailModel passed as
 * "Sender" and marks the message as not a draft. Both posting commands read the selected items of
 * UserList and the stored user id and user name from Preferences. On success they show an alert
 * whose callback navigates back. AppearValue, written by AppearCommand's popup, carries the 1, 2
 * or 3 code into both posts.
 */
using Plugin.Multilingual;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
    public class AddNewMessageViewModel : ViewModelBase
    {
        readonly WebServiceManager webServiceManager;
        #region Fields  
        String _Title; 
        String _Body;
        String _Appear;
        SentMailModel _SentMailModel;
        /// <summary>
        /// Starts as today's date in the device culture's long-month form; Initialize may overwrite
        /// it, and both posting commands parse it back with Convert.ToDateTime.
        /// </summary>
        String _Date = DateTime.Today.ToString("dd MMMM yyyy");
        /// <summary>
        /// A public field rather than a property, so changing it raises no change notification; the
        /// only writer shown is AppearCommand's popup callback.
        /// </summary>
        public int AppearValue = 3;
        /// <summary>
        /// True for a new message; Initialize sets it false when an existing message is passed in.
        /// </summary>
        bool _IsDraft = true;
        /// <summary>
        /// Null until GetUserList's call succeeds; each ItemModel's Selected flag marks a
        /// recipient, and its Value is the name that gets sent.
        /// </summary>
        ObservableCollection<ItemModel> _userList;
        readonly INavigationService _navigationService;
        #endregion Fields  

        #region Properities  
        public String TitleX
        {
            get
            {
                return _Title;
            }
            set
            {
                SetProperty(ref _Title, value);
            }
        }

        public String Body
        {
            get
            {
                return _Body;
            }
            set
            {
                SetProperty(ref _Body, value);
            }
        }

        public String SelectedDate
        {
            get
            {
                return _Date;
            }
            set
            {
                SetProperty(ref _Date, value);
            }
        }

        public String Appear
        {
            get
            {
                return _Appear;
            }
            set
            {
                SetProperty(ref _Appear, value);
            }
        }

        public SentMailModel SentMailModel
        {
            get
            {
                return _SentMailModel;
            }
            set
            {
                SetProperty(ref _SentMailModel, value);
            }
        }

        public Boolean IsDraft
        {
            get
            {
                return _IsDraft;
            }
            set
            {
                SetProperty(ref _IsDraft, value);
            }
        }

        public ObservableCollection<ItemModel> UserList
        {
            get
            {
                return _userList;
            }
            set
            {
                SetProperty(ref _userList, value);
            }
        }
        #endregion Properities  

        #region Constructor  
        public AddNewMessageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            webServiceManager = new WebServiceManager();
            _navigationService = navigationService;
            // GetUserList queues its work on the main thread and returns at once, so the
            // constructor finishes before the list arrives.
            GetUserList();
        }
        #endregion Constructor  

        #region Methods  
        /// <summary>  
        /// The initialize.  
        /// </summary>  
        /// <param name="parameters">  
        /// The navigation params.  
        /// </param>  
        public override void Initialize(INavigationParameters parameters)
        {
            // Any parameter at all is taken to mean a message was passed under "Sender"; with no
            // parameters, the field defaults stay.
            if (parameters.Count != 0)
            {
                var obj = parameters["Sender"] as SentMailModel;
                TitleX = obj.Title;
                Body = obj.Body;
                // strSendDate is read as en-US, the dd-MMM-yyyy form the commands write, and
                // rewritten in the current culture's dd MMMM yyyy form so it looks like the
                // default SelectedDate text.
                SelectedDate = Convert.ToDateTime(obj.strSendDate, CultureInfo.GetCultureInfo("en-US")).ToString("dd MMMM yyyy");
                IsDraft = false;
            }
        }

        void GetUserList()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = true;
                var result = await webServiceManager.UserList(Preferences.Get("UserID", 0));
                // IsBusy is cleared before the result is checked, so the loading indicator is gone
                // before any error popup appears.
                IsBusy = false;
                // On a non-zero ErrorCode, UserList keeps its previous value and the server's
                // ErrorMessage is shown instead.
                if (result.ErrorCode == 0)
                {
                    UserList = result.Data;
                }
                else
                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage, null), true);
            });
        }
        #endregion Methods  

        #region CommandExecution  
        /// <summary>
        /// Each read of this property builds a new DelegateCommand, and no can-execute check is
        /// passed to it.
        /// </summary>
        public DelegateCommand AppearCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        // finally sets CanExecute back to true as soon as the popup has been
                        // pushed, not when the user answers it.
                        CanExecute = false;
                        var confirm = new ConfirmAsync(AppResources.AppearOn, new List<String> { AppResources.Userhome, AppResources.App, AppResources.Both }, (replay) =>
                           {
                               // The callback closes the popup itself before recording the choice;
                               // Appear keeps the chosen label and AppearValue the numeric code.
                               PopupNavigation.Instance.PopAsync(true);
                               Appear = replay;
                               // Labels are compared with the resource strings, so Both gives 3,
                               // App gives 2, and any other reply, including Userhome, gives 1.
                               if (replay == AppResources.Both)
                                   AppearValue = 3;
                               else if (replay == AppResources.App)
                                   AppearValue = 2;
                               else
                                   AppearValue = 1;
                           });

                        await PopupNavigation.Instance.PushAsync(confirm, true);
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        CanExecute = true;
                    }
                });
            }
        }

        /// <summary>
        /// Checks in order that at least one user is selected and that title, date and body are
        /// non-blank after trimming; failing any check falls through to the single
        /// fill-all-information alert.
        /// </summary>
        public DelegateCommand SendCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        CanExecute = false;
                        // Example: if items with Values a and b are selected, UserNameList is [a,
                        // b] and To becomes "a,b".
                        var userNames = UserList.Where(x => x.Selected == true).Select(x => x.Value).ToArray();
                        if (userNames.Count() > 0)
                        {
                            if (!string.IsNullOrEmpty(TitleX?.Trim()))
                            {
                                if (!string.IsNullOrEmpty(SelectedDate?.Trim()))
                                {
                                    if (!string.IsNullOrEmpty(Body?.Trim()))
                                    {
                                        // Convert.ToDateTime parses SelectedDate with the device's
                                        // current culture. The default "dd MMMM yyyy" text is
                                        // formatted in that same culture, so a month name that
                                        // fails to parse throws. The empty catch swallows that
                                        // with no message. strSendDate is always written in en-US,
                                        // for example "05-Mar-2024". AppearOn is what the user
                                        // picked in AppearCommand, Both (3) until then.
                                        SentMailModel sentMailModel = new SentMailModel
                                        {
                                            CreatedBy = Preferences.Get("UserID", 0),
                                            CreatedDate = DateTime.Now,
                                            Title = TitleX,
                                            Body = Body,
                                            SendDate = Convert.ToDateTime(SelectedDate),
                                            strSendDate= Convert.ToDateTime(SelectedDate).ToString("dd-MMM-yyyy", CultureInfo.GetCultureInfo("en-US")),
                                            AppearOn = (short)AppearValue,
                                            UserNameList = userNames,
                                            From = Preferences.Get("Username", ""),
                                            SendBy = Preferences.Get("UserID", 0).ToString(),
                                            To = string.Join(",", userNames)
                                        };
                                        // IsBusy is raised only after validation has passed, while
                                        // finally lowers it on every path, including the
                                        // validation alert.
                                        IsBusy = true;
                                        LoadingText = AppResources.Savingmessages;
                                        var postResult = await webServiceManager.SentMessage(sentMailModel);
                                        // On success the alert's callback calls GoBackAsync, so
                                        // the page closes only after the user dismisses the popup.
                                        if (postResult.ErrorCode == 0)
                                        {
                                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Messagesent, AppResources.Messagesentsuccessfully, async () =>
                                              {
                                                  await _navigationService.GoBackAsync();
                                              }), true);
                                        }
                                        else
                                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, postResult.ErrorMessage, null), true);
                                        // Returning here skips the fill-all-information alert
                                        // below; the finally block still runs.
                                        return;

                                    }
                                }
                            }
                        }
                        await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, AppResources.fillallinformation, null), true);
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        IsBusy = false;
                        CanExecute = true;
                    }
                });
            }
        }

        /// <summary>
        /// Posts the same fields as SendCommand through DraftMessage but without validation, so a
        /// draft may have a blank title or no recipients, in which case To is an empty string.
        /// Unlike the other two commands, it passes () =&gt; CanExecute as its can-execute check.
        /// </summary>
        public DelegateCommand DraftCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        CanExecute = false;
                        var userNames = UserList.Where(x => x.Selected == true).Select(x => x.Value).ToArray();
                        SentMailModel sentMailModel = new SentMailModel
                        {
                            CreatedBy = Preferences.Get("UserID", 0),
                            CreatedDate = DateTime.Now,
                            Title = TitleX,
                            Body = Body,
                            SendDate = Convert.ToDateTime(SelectedDate),
                            strSendDate= Convert.ToDateTime(SelectedDate).ToString("dd-MMM-yyyy", CultureInfo.GetCultureInfo("en-US")),
                            AppearOn = (short)AppearValue,
                            UserNameList = userNames,
                            From = Preferences.Get("Username", ""),
                            SendBy = Preferences.Get("UserID", 0).ToString(),
                            To = string.Join(",", userNames)
                        };
                        IsBusy = true;
                        LoadingText = AppResources.Savingdraft;
                        // Any exception from parsing SelectedDate or from this call ends in the
                        // empty catch with no popup shown.
                        var postResult = await webServiceManager.DraftMessage(sentMailModel);
                        if (postResult.ErrorCode == 0)
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Messagesaved, AppResources.savedtoDraftsuccessfully, async () =>
                              {
                                  await _navigationService.GoBackAsync();
                              }), true);
                        }
                        else
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, postResult.ErrorMessage, null), true);
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        // Runs after success, a server error or a caught exception alike, so the
                        // busy indicator and CanExecute are restored each time.
                        IsBusy = false;
                        CanExecute = true;
                    }
                }, () => CanExecute);
            }
        }
        #endregion CommandExecution  
    }
}
