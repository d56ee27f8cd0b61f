/*
 * Shows one mail passed in under "Sender" and offers mark-as-read and delete actions. Initialize
 * copies the SentMailModel fields into bindable properties and uses IsInbox to choose between
 * sender and recipient text. ReadCommand and DeleteCommand then call WebServiceManager with MailID
 * and IsInbox, guarded by the inherited CanExecute flag while a request runs.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using System;

namespace rentaLix.ViewModels
{
    public class MessageDetailViewModel : ViewModelBase
    {
        private readonly WebServiceManager webServiceManager;
        private readonly INavigationService _navigationService;
        public MessageDetailViewModel(INavigationService navigationService)
    : base(navigationService)
        {
            webServiceManager = new WebServiceManager();
            _navigationService = navigationService;
        }
        /// <summary>
        /// Holds the inverse of the mail's read flag, so it is true while the message is unread;
        /// ReadCommand sets it to false once the server accepts.
        /// </summary>
        bool _IsRead;
        public bool IsRead
        {
            get { return _IsRead; }
            set { SetProperty(ref _IsRead, value); }
        }
        string _Title;
        public string TitleX
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }
        string _Body;
        public string Body
        {
            get { return _Body; }
            set { SetProperty(ref _Body, value); }
        }
        string _To;
        public string To
        {
            get { return _To; }
            set { SetProperty(ref _To, value); }
        }
        string _strSendDate;
        public string strSendDate
        {
            get { return _strSendDate; }
            set { SetProperty(ref _strSendDate, value); }
        }
        int _MailID;
        public int MailID
        {
            get { return _MailID; }
            set { SetProperty(ref _MailID, value); }
        }
        bool _IsInbox;
        public bool IsInbox
        {
            get { return _IsInbox; }
            set { SetProperty(ref _IsInbox, value); }
        }
        string _FullName;
        public string FullName
        {
            get { return _FullName; }
            set { SetProperty(ref _FullName, value); }
        }
        string _SendOrReceive;
        public string SendOrReceive
        {
            get { return _SendOrReceive; }
            set { SetProperty(ref _SendOrReceive, value); }
        }
        /// <summary>
        /// Does nothing when the parameters are empty. Otherwise it reads a SentMailModel under
        /// "Sender", the key that MessagePageViewModel's ItemTapCommand fills.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters.Count != 0)
            {
                var mail = parameters["Sender"] as SentMailModel;
                TitleX = mail.Title;
                Body = mail.Body;
                // Inbox mail is labelled From and shows the sender's display name; sent mail is
                // labelled To and shows the recipients.
                To = mail.IsInbox ? AppResources.From : AppResources.To;
                SendOrReceive = mail.IsInbox ? mail.DisplaySendBy : mail.DisplaySendTo;
                strSendDate = mail.strSendDate;
                MailID = mail.MailID;
                IsRead = !mail.IsRead;
                IsInbox = mail.IsInbox;
                FullName = mail.FullName;
            }
        }

        /// <summary>
        /// A new command is built on every get, so enablement comes only from the CanExecute flag
        /// it toggles. IsBusy is cleared before the result check and again in the catch, and
        /// exceptions end silently.
        /// </summary>
        public DelegateCommand ReadCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        CanExecute = false;
                        IsBusy = true;
                        var result = await webServiceManager.ReadMessage(MailID);
                        IsBusy = false;
                        if (result.ErrorCode == 0)
                        {
                            IsRead = false;
                        }
                        else
                        {
                            await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage), true);
                        }
                    }
                    catch (Exception)
                    {
                        IsBusy = false;
                        return;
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
        /// <summary>
        /// The outer finally restores CanExecute as soon as the confirmation popup has been pushed,
        /// before the user answers; the delete itself runs in the confirm callback.
        /// </summary>
        public DelegateCommand DeleteCommand
        {
            get
            {

                return new DelegateCommand(async () =>
                {
                    try
                    {
                        CanExecute = false;
                        await PopupNavigation.Instance.PushAsync(new NewConfirmPopup(AppResources.Confirmation, AppResources.wanttodelete, async () =>
                        {
                            await PopupNavigation.Instance.PopAsync(true);
                            IsBusy = true;
                            LoadingText = AppResources.DeletingMessages;
                            // The id sent to the server is a prefix followed by MailID: "1" for
                            // inbox mail and "2" otherwise. Inbox mail 57 becomes "157", the same
                            // scheme MessagePageViewModel.DeleteCommand uses.
                            var str = IsInbox ? "1" : "2";
                            var result = await webServiceManager.DeleteMessage(str + MailID.ToString());

                            IsBusy = false;
                            if (result.ErrorCode != 0)
                            {
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage), true);
                            }
                            else
                            {
                                // On success the page returns to the previous one.
                                await _navigationService.GoBackAsync();
                            }
                        }), true);
                    }
                    catch (Exception)
                    {
                        return;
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
    }
}
