/*
 * Holds the backend's API paths, the choice of server host, a connectivity test and the numeric
 * enums shared by the app. BaseUrl and ImageUrl pick a host from the RENTALIX_SERVER setting
 * first, then from ForTest. The path constants carry no host, and several end in a query key and
 * '=' so the caller appends the value. Internet wraps Xamarin.Essentials connectivity into one
 * flag used by view models before they make calls.
 */
namespace rentaLix.ServiceConfiguration {
    public class Constants {
        /// <summary>
        /// Paths have no leading slash, so they join directly after BaseUrl, which ends in '/'; for
        /// example ScanQRCodeUrl followed by a MAC address gives the full query.
        /// </summary>
        public const string CheckuWacthLoginUrl = "api/common/CheckLogin";
        public const string ScanQRCodeUrl = "api/devicenew/ScanQRCode?MacAddress=";
        public const string TagOffConfigrationUrl = "api/devicenew/TagOffConfigration";
        public const string SaveDefaultTranmitterConfigUrl = "api/Device/SaveDefaultTranmitterConfig";
        public const string LinkTagUrl = "api/devicenew/LinkTag";
        public const string CheckLatestAppVersionUrl = "api/Account/CheckLatestAppVersion";
        public const string CheckUserTokenUrl = "api/Account/CheckUserToken";
        public const string SupportMessageUrl = "api/support/SupportMessage";
        public const string GetDefaultConfigLibUrl = "api/Device/GetDefaultConfigLib";
        public const string SavaAppTokenUrl = "api/common/SaveAppToken1";
        /// <summary>
        /// Same string as LogOutActiveDeviceUrl, so either name produces the same request path.
        /// </summary>
        public const string LogOutApiUrl = "api/common/LogOutActiveDevice?DeviceToken_idx=";
        public const string ForgotpasswordUrl = "api/common/Forgotpassword?UserName=";
        public const string ForgotpasswordTokenUrl = "api/common/ForgotpasswordToken?UserName=";
        public const string ResetPasswordUrl = "api/common/ResetUserPassword";
        public const string ResetPwdUrl = "api/accountnew/ResetPassword";
        public const string GetUserDetailByAccessCode = "api/devicenew/GetUserDetailsByAccessCode?AccessCode=";
        public const string GetUserDetailByProductCode = "api/devicenew/IsDeviceInStock?serial_no=";
        public const string SignUpForApp = "api/Account/dorneTorSignUpFromApp";
        public const string TagOwnerSignUpComplete = "api/AccountNew/TagOwnerSignUpComplete";
        public const string GetCubeListUrl = "api/device/GetOwnerCubeList";

        public const string ConfigurationListUrl = "api/devicenew/FetchConfigurationProfileDetails?User_Idx=";

        public const string SaveConfigurationUrl = "api/devicenew/UpdateSettingByProfileID";
        public const string CurrentConfigurationUrl = "api/devicenew/CurrentDeviceConfig?device_idx=";
        public const string GetDeviceOffConfigUrl = "api/Devicenew/GetDeviceOffConfig?DeviceID=";
        public const string DeviceOnOffConfigrationUrl = "api/device/DeviceOnOffConfigrationNew";
        public const string LoraTagOnOffConfigrationUrl = "api/device/TagOffConfigration";
        public const string CancelDeviceOffConfigUrl = "api/device/CancelDeviceOffConfig?AppConfigID=";
        public const string LoraUserTagListUrl = "api/devicenew/LoraUserTagList?UserID=";

        public const string GetLinkTagUrl = "api/device/MyTagsList?UserID=";
        public const string SaveLinkTagUrl = "api/Device/AddTagsToCubefromApp";
        public const string AlertListUrl = "api/devicenew/MyAlertPost";
        public const string AlerImageurl = "api/device/GetAlertImage?alertlog_id=";
        public const string AlerToagentUrl = "api/devicenew/escalatealert";
        public const string SentUrl = "api/Common/SendInMail";
        public const string DraftUrl = "api/Common/DraftSendInMail";
        public const string UserListUrl = "api/Common/FetchMessageUserList?UserID=";
        public const string MessageListUrl = "api/devicenew/GetDeviceMessages?UserId=";
        public const string DeleteMessageUrl = "api/DeviceNew/DeleteMessage?id=";
        public const string DeleteDraftMessageUrl = "api/common/DeleteDraft?DraftID=";
        public const string CountryUrl = "api/common/GetCountryListForApp";
        public const string DraftListUrl = "api/Common/DraftMail?UserID=";
        public const string MessageCountUrl = "api/devicenew/GetUnreadMessageCount?UserID=";
        public const string ReadUrl = "api/Common/UpdateMessageReadStatus?MailID=";
        public const string AlertDetailUrl = "api/devicenew/AlertDetails?alertlog_idx=";
        public const string AlertDeleteUrl = "api/Device/DeleteAlertLogs"; 
        public const string MyActiveDeviceUrl = "api/common/MyActiveDevice?UserID=";
        public const string LogOutActiveDeviceUrl = "api/common/LogOutActiveDevice?DeviceToken_idx=";
        public const string PopUpURL = "api/common/CheckUserPopup";
        /// <summary>
        /// Differs from GetLinkTagUrl in the controller segment (deviceNew instead of device) and
        /// in the spelling of the query key (USerID).
        /// </summary>
        public const string GetLinkTagNewUrl = "api/deviceNew/MyTagsList?USerID=";

        public const string UpdateUserPasswordUrl = "api/common/UpdateUserPassword";
        public const string UserDetailUrl = "api/AccountNew/FetchUserData?User_Idx=";
        public const string UpdateUserDetailsUrl = "api/account/Update_UserData";

        public const string AlertLocationsUrl = "api/Device/GetGPSLocations?Alertlog_id=";

        /// <summary>
        /// Evaluated on every read, so it follows later changes to ForTest and to the environment
        /// setting: with RENTALIX_SERVER unset and ForTest true it yields the test host, and with
        /// ForTest false it yields the production host.
        /// </summary>
        public static string BaseUrl => Server ??
            (ForTest ?
                "https://apitest.service.example/" :
                "https://api.service.example/");

        /// <summary>
        /// The backend's address from the setting RENTALIX_SERVER; when set, it replaces BaseUrl and ImageUrl.
        /// </summary>
        static string Server => System.Environment.GetEnvironmentVariable("RENTALIX_SERVER");

        public static int AppName => 1;

        /// <summary>
        /// A mutable static field; changing it affects BaseUrl and the logo chosen in ViewModelBase
        /// on their next read, but not ImageUrl.
        /// </summary>
        public static bool ForTest = false;
        
        /// <summary>
        /// Computed only once, when the class initializes, and ForTest is still false at that point
        /// because its initializer runs first; so this is the RENTALIX_SERVER value or the
        /// production host, and later changes to ForTest don't alter it.
        /// </summary>
        public static string ImageUrl = Server ?? (ForTest ? "https://uat.service.example/" : "https://login.service.example/");

        public static bool Internet
        {
            get
            {
                // Only NetworkAccess.Internet counts as online; ConstrainedInternet, Local, None
                // and Unknown all make this false.
                if (Xamarin.Essentials.Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Members take the implicit values 0 and 1.
        /// </summary>
        public enum MessageType {
            INBOX,
            SENT
        }

        /// <summary>
        /// Values are explicit, so the numbers are what gets compared or stored: 1 through 15 are
        /// consecutive, then LORAOwner jumps to 31.
        /// </summary>
        public enum UserRole
        {
            Administrator = 1,
            Demonstrator = 2,
            Agent = 3,
            Distributor = 4,
            Customer = 5,
            Owner = 6,
            Manufacturer = 7,
            uARM = 8,
            AreaManager = 9,
            InsuranceCompany = 10,
            BeeKeeper = 11,
            PesticideApplier = 12,
            BeeAgent = 13,
            ProfessionalBeeKeeper = 14,
            Bystander = 15,
            LORAOwner = 31
        }

        /// <summary>
        /// No member has the value 7 or 12, and None is 13 rather than 0, so default(STATE_CODE) is
        /// PRODUCT.
        /// </summary>
        public enum STATE_CODE
        {
            PRODUCT = 0,
            STOCK = 1,
            REJECTED = 2,
            DEMO = 3,
            SOLD = 4,
            LIVE = 5,
            RETURN = 6,
            DEAD = 8,
            SUSPENDED = 9,
            LOST = 10,
            Repair = 11,
            None = 13,
        }
    }
}
