/*
 * Backs the message list. It switches between the inbox and sent views, loads pages of mail from
 * WebServiceManager into MessageList, opens a tapped mail in MessageDetailPage and deletes mail
 * after confirmation. The selected view lives in the static _CurrentType, and Items holds the view
 * the switch menu offers next. LoadData uses ListType to choose which server list to fetch. When
 * PageIndex is 0 it replaces the collection before adding, so callers reset PageIndex to reload
 * from scratch.
 */
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using rentaLix.AppResource;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Model;
using rentaLix.ServiceConfiguration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace rentaLix.ViewModels
{
    public class MessagePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set in the constructor, so it points at the most recently created instance.
        /// </summary>
        public static MessagePageViewModel Current;
        /// <summary>
        /// Static, so the selected view is shared by every instance and outlives page recreation
        /// until Initialize resets it to Inbox.
        /// </summary>
        public static string _CurrentType = AppResources.Inbox;
        ObservableCollection<string> _Items;
        public ObservableCollection<string> Items
        {
            get
            {
                return _Items;
            }
            set { SetProperty(ref _Items, value); }
        }
        public string CurrentType
        {
            get
            {
                IsDelete = true;
                return _CurrentType;
            }
            set
            {
                SetProperty(ref _CurrentType, value);
            }
        }
        private readonly INavigationService _navigationService;
        private readonly WebServiceManager webServiceManager;
        public MessagePageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Current = this;
            // Starts in the inbox view, so the switch menu offers only Sent.
            Items = new ObservableCollection<string>() { AppResources.Sent };
            MessageList = new ObservableCollection<SentMailModel>();
            _navigationService = navigationService;
            webServiceManager = new WebServiceManager();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Resets the view to Inbox without loading any data.
            CurrentType = AppResources.Inbox;
        }
        #region -------------Property's-------------
        /// <summary>
        /// Page number passed to GetMessageList; a value of 0 also makes LoadData start a fresh
        /// collection.
        /// </summary>
        int _PageIndex;
        public int PageIndex
        {
            get { return _PageIndex; }
            set { SetProperty(ref _PageIndex, value); }
        }

        int _Count;
        public int Count
        {
            get { return _Count; }
            set { SetProperty(ref _Count, value); }
        }
        private bool _IsDelete;
        public bool IsDelete
        {
            get { return _IsDelete; }
            set { SetProperty(ref _IsDelete, value); }
        }
        bool _IsExpanded;
        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set { SetProperty(ref _IsExpanded, value); }
        }
        #endregion

        ObservableCollection<SentMailModel> _MessageList;
        public ObservableCollection<SentMailModel> MessageList
        {
            get { return _MessageList; }
            set { SetProperty(ref _MessageList, value); }
        }

        /// <summary>
        /// Collapses the menu and navigates to AddNewMessage without awaiting, so the finally block
        /// re-enables commands right away.
        /// </summary>
        public DelegateCommand AddCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        IsExpanded = CanExecute = false;
                        _navigationService.NavigateAsync("AddNewMessage");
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
        /// <summary>
        /// Ignores null taps. It sets the mail's IsInbox from the current view, because
        /// MessageDetailViewModel reads that flag. For unread inbox mail it starts the server read
        /// call without awaiting, then opens the detail page with the mail under "Sender".
        /// </summary>
        public DelegateCommand<SentMailModel> ItemTapCommand
        {
            get
            {
                return new DelegateCommand<SentMailModel>((x) =>
                {
                    try
                    {
                        if (x == null)
                            return;
                        IsExpanded = CanExecute = false;
                        NavigationParameters navparameters = new NavigationParameters();
                        x.IsInbox = CurrentType == AppResources.Inbox ? true : false;
                        if (x.IsInbox && !x.IsRead)
                        {
                            webServiceManager.ReadMessage(x.MailID);
                        }
                        navparameters.Add("Sender", x);
                        _navigationService.NavigateAsync("MessageDetailPage", navparameters);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    finally
                    {
                        CanExecute = true;
                    }
                }, (x) =>
                {
                    return CanExecute;
                });
            }
        }
        /// <summary>
        /// Switching views swaps Items to the opposite choice, resets paging to PageIndex 0 and
        /// Count 9, and loads list 0 for Inbox or 1 for Sent. Any other value only updates
        /// CurrentType. Exceptions are swallowed.
        /// </summary>
        public DelegateCommand<string> MessageTypeCommand
        {
            get
            {
                return new DelegateCommand<string>((x) =>
                {
                    try
                    {
                        IsExpanded = false;
                        CurrentType = x;
                        if (x == AppResources.Inbox)
                        {
                            Items = new ObservableCollection<string>() { AppResources.Sent };
                            PageIndex = 0;
                            Count = 9;
                            LoadData(0);
                        }
                        else if (x == AppResources.Sent)
                        {
                            Items = new ObservableCollection<string>() { AppResources.Inbox };
                            PageIndex = 0;
                            Count = 9;
                            LoadData(1);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }, (x) =>
                {
                    return CanExecute;
                });
            }
        }
        public DelegateCommand<SentMailModel> DeleteCommand
        {
            get
            {
                // Asks for confirmation first. The delete runs in the popup callback, after the
                // outer finally has already re-enabled commands and cleared IsBusy.
                return new DelegateCommand<SentMailModel>(async (x) =>
                {
                    try
                    {
                        IsExpanded = CanExecute = false;
                        await PopupNavigation.Instance.PushAsync(new NewConfirmPopup(AppResources.Confirmation, AppResources.wanttodelete, async () =>
                        {
                            await PopupNavigation.Instance.PopAsync(true);
                            // Prefix for the server id: "1" in the inbox and "2" otherwise, joined
                            // to MailID, so sent mail 8 becomes "28".
                            var str = CurrentType == AppResources.Inbox ? "1" : "2";
                            IsBusy = true;
                            LoadingText = AppResources.DeletingMessages;
                            // Drafts use their own endpoint keyed by DraftMailID and are removed
                            // from the local list without a reload.
                            if (CurrentType == AppResources.Draft)
                            {
                                var draftResult = await webServiceManager.DeleteDraftMessage(x.DraftMailID.Value, Preferences.Get("UserID", 0));
                                if (draftResult.ErrorCode != 0)
                                {
                                    IsBusy = false;
                                    await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, draftResult.ErrorMessage), true);
                                }
                                else
                                {
                                    MessageList.Remove(x);
                                    IsBusy = false;
                                }
                                return;
                            }
                            var result = await webServiceManager.DeleteMessage(str + x.MailID.ToString());
                            if (result.ErrorCode != 0)
                            {
                                IsBusy = false;
                                await PopupNavigation.Instance.PushAsync(new AlertPop_Up(AppResources.Alert, result.ErrorMessage), true);
                            }
                            else
                            {
                                // Other deletions reload the current view from the first page.
                                PageIndex = 0;
                                Count = 9;
                                LoadData(CurrentType == AppResources.Inbox ? 0 : 1);
                                IsBusy = false;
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
                        IsBusy = false;
                    }
                });
            }
        }
        /// <summary>
        /// Queues the load on the main thread and returns before it finishes. ListType 0 fetches
        /// inbox and 1 fetches sent messages for the stored UserID at PageIndex, while 2 fetches
        /// drafts and ignores PageIndex. A nonzero ErrorCode or an exception adds nothing, and
        /// IsBusy is cleared in every case.
        /// </summary>
        public void LoadData(int ListType)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    IsBusy = true;
                    LoadingText = AppResources.LoadingMessages;
                    // Page 0 starts a new collection; later pages append to the existing one.
                    if (PageIndex == 0)
                    {
                        MessageList = new ObservableCollection<SentMailModel>();
                    }
                    if (ListType == 0)
                    {
                        var result = await webServiceManager.GetMessageList(Preferences.Get("UserID", 0), (int)Constants.MessageType.INBOX, PageIndex);
                        if (result.ErrorCode == 0)
                        {
                            foreach (var x in result.Data)
                            {
                                MessageList.Add(x);
                            }
                        }
                    }
                    if (ListType == 1)
                    {
                        var result = await webServiceManager.GetMessageList(Preferences.Get("UserID", 0), (int)Constants.MessageType.SENT, PageIndex);
                        if (result.ErrorCode == 0)
                        {
                            foreach (var x in result.Data)
                            {
                                MessageList.Add(x);
                            }
                        }
                    }
                    if (ListType == 2)
                    {
                        var result = await webServiceManager.GetDraftList(Preferences.Get("UserID", 0));
                        if (result.ErrorCode == 0)
                        {
                            foreach (var x in result.Data)
                            {
                                // Each draft is wrapped as a SentMailModel marked read. Its date
                                // is formatted day-month-year, or left null when SendDate is null,
                                // and DraftMailID is kept for deletion.
                                MessageList.Add(new SentMailModel()
                                {
                                    IsRead = true,
                                    Title = x.Title,
                                    Body = x.Body,
                                    strSendDate = x.SendDate?.ToString("dd-MMM-yy"),
                                    DraftMailID = x.DraftMailID
                                });
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }
    }
}
