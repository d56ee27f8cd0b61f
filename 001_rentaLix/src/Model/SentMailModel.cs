/*
 * Holds one mail message's fields for listing, including send and sent dates, recipients given as
 * user-name, device and message id arrays, and flags for push notification and read state.
 * BackColor derives a background colour string from three inputs: the read state, the current app
 * theme, and the message list type kept in a static field of MessagePageViewModel.
 */
using Prism.Navigation;
using System;
using rentaLix.AppResource;
using Xamarin.Forms;

namespace rentaLix.Model
{
    public class SentMailModel
    {
        public int MailID { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public Nullable<DateTime> SendDate { get; set; }

        public string strSendDate { get; set; }

        public Nullable<DateTime> SentDate { get; set; }

        public Nullable<Int16> AppearOn { get; set; }

        public string SendBy { get; set; }

        public Nullable<int> SendTo { get; set; }

        public string FullName { get; set; }

        public string[] UserNameList { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        public Nullable<DateTime> Date { get; set; }

        public Nullable<short> ContactMethod { get; set; }

        public int[] DeviceIdList { get; set; }

        public string[] MessageIdList { get; set; }

        public Nullable<int> LostID { get; set; }

        public Nullable<bool> IsPushnotficationRequired { get; set; }

        public Nullable<int> DraftMailID { get; set; }

        /// <summary>
        /// The internal setters mean only code in the same assembly can assign CreatedBy and
        /// CreatedDate.
        /// </summary>
        public int CreatedBy { get; internal set; }

        public DateTime CreatedDate { get; internal set; }

        public bool IsRead { get; set; }

        public string BackColor
        {
            get
            {
                // Compares against the localised Inbox text, and only then does IsRead matter: an
                // unread inbox message gets light grey under any theme. Every other case returns
                // "#000000" under the dark theme and "#F1F1F1" otherwise.
                if (ViewModels.MessagePageViewModel._CurrentType == AppResources.Inbox)
                {
                    {
                        if (IsRead)
                        {
                            return Application.Current.RequestedTheme.ToString()=="Dark"?"#000000": "#F1F1F1";
                        }
                        else
                        {
                            return Color.LightGray.ToHex();
                        }
                    }
                }
                return Application.Current.RequestedTheme.ToString() == "Dark" ? "#000000" : "#F1F1F1";
            }
            set
            { }
        }
        public bool IsInbox { get; set; }

        public string DisplaySendBy { get; set; }

        public string DisplaySendTo { get; set; }
    }
}
