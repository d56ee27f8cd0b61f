using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using rentaLix.Model;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using rentaLix.Popup;

namespace rentaLix.ServiceConfiguration
{ 
    /// <summary>
    /// Thin client over the web service: each method builds a relative URL or a JSON body and hands
    /// it to IWebService, returning its WebServiceResult unchanged. Endpoint URL fields come from
    /// the Constants base class, so most URLs here are a prefix ending in a query parameter that
    /// the argument is appended to.
    /// </summary>
    public class WebServiceManager : Constants
    {
        private readonly IWebService webService;
        public WebServiceManager()
        {
            // Every manager owns its own WebService instance; nothing is shared or injected, so
            // creating several managers creates several service objects.
            webService = new WebService();
        }
        /// <summary>
        /// USer LogOut Mehtod
        /// </summary>
        public async Task<WebServiceResult<bool>> LogOutApi()
        {
            // Uses the stored "TokenIDx" preference, which falls back to 0 when never saved, so
            // logging out before a token index is stored sends DeviceToken_idx=0.
            // LogOutActiveDeviceApi calls the same endpoint with an explicit index.
            var url = LogOutApiUrl + Preferences.Get("TokenIDx", 0);
            // An empty string is passed as the second argument to every GET in this class.
            return await webService.GetAsync<bool>(url, ""); 
        }

        /// <summary>
        /// Link the tag 
        /// </summary>
        public async Task<WebServiceResult<bool>> LinkTagApi(DeviceAccessories deviceAccessories)
        {
            // The whole model is serialized with default Newtonsoft settings, so null properties
            // are sent as JSON nulls rather than omitted.
            var content = JsonConvert.SerializeObject(deviceAccessories);
            return await webService.PostAsync<bool>(LinkTagUrl, content);
        }
        /// <summary>
        /// Login to the dorneTor app 
        /// </summary>
        /// <param name="accountModelReq"></param>
        public async Task<WebServiceResult<clsAccessToken>> UserLoginAsync(AccountModelReq accountModelReq)
        {
            var content = JsonConvert.SerializeObject(accountModelReq);
            return await webService.PostAsync<clsAccessToken>(CheckuWacthLoginUrl, content);
        }


        /// <summary>
        /// For Switch OFF the device 
        /// </summary>
        /// <param name="deviceSwitchOffReq"></param>
        public async Task<WebServiceResult<bool>> TagOffConfigration(DeviceSwitchOffReq deviceSwitchOffReq)
        {
            var content = JsonConvert.SerializeObject(deviceSwitchOffReq);
            return await webService.PostAsync<bool>(TagOffConfigrationUrl, content);
        }

        /// <summary>
        /// Posts the home default transmitter configuration as JSON and returns the server's bool
        /// result.
        /// </summary>
        public async Task<WebServiceResult<bool>> SaveDefaultTranmitterConfig(HomeDefaultConfig homeDefaultConfig)
        {
            var content = JsonConvert.SerializeObject(homeDefaultConfig);
            return await webService.PostAsync<bool>(SaveDefaultTranmitterConfigUrl, content);
        }

        /// <summary>
        /// Scan the QR Code for activating the new Tag 
        /// </summary>
        /// <param name="MacAddress"></param>
        public async Task<WebServiceResult<DeviceAccessories>> ScanQRCodeAsync(string MacAddress, int UserID)
        {
            // MacAddress is appended to the URL as is, without escaping, so characters such as
            // '&', '#' or spaces would change the query string. For example "AB12" and user 7 give
            // ScanQRCodeUrl + "AB12&UserID=7".
            return await webService.GetAsync<DeviceAccessories>(ScanQRCodeUrl + MacAddress + "&UserID=" + UserID, "");
        }

     
        /// <summary>
        /// Get the Default Config Lib ( Used to sharing the Tag Details)
        /// </summary>
        public async Task<WebServiceResult<List<CSelectItem>>> GetDefaultConfigLib()
        {
            // A shared default configuration list, with no user or device parameter.
            return await webService.GetAsync<List<CSelectItem>>(GetDefaultConfigLibUrl, "");
        }

        /// <summary>
        /// check the dorneTor aplication version and device tokan validation 
        /// </summary>
        /// <param name="appDetails"></param>
        public async Task<WebServiceResult<AppDetails>> CheckLatestAppVersionAsync(AppDetails appDetails)
        {
            var content = JsonConvert.SerializeObject(appDetails);
            // The reply is deserialized into the same AppDetails type that was sent.
            return await webService.PostAsync<AppDetails>(CheckLatestAppVersionUrl, content);
        }

        /// <summary>
        /// Check the User Token is alrady valid or not 
        /// </summary>
        /// <param name="deviceDetails"></param>
        public async Task<WebServiceResult<AppTokenModel>> CheckUserTokenAsync(DeviceDetailsModel deviceDetails)
        {
            var content = JsonConvert.SerializeObject(deviceDetails);
            return await webService.PostAsync<AppTokenModel>(CheckUserTokenUrl, content);
        }

        /// <summary>
        /// Submit App Token
        /// </summary>
        /// <param name="logOutModel"></param>
        public async Task<WebServiceResult<int>> SavaAppToken(LogOutModel logOutModel)
        {
            var content = JsonConvert.SerializeObject(logOutModel);
            // The server returns an int here rather than a bool.
            return await webService.PostAsync<int>(SavaAppTokenUrl, content);
        }
        
        /// <summary>
        /// Send the Message For dorneTor team 
        /// </summary>
        /// <param name="supportMessage"></param>
        public async Task<WebServiceResult<bool>> SupportMessage(SupportMessageModel supportMessage)
        {
            var content = JsonConvert.SerializeObject(supportMessage);
            return await webService.PostAsync<bool>(SupportMessageUrl, content);
        }

        /// <summary>
        /// FOr sending the Email to the user for forgot Password 
        /// </summary>
        /// <param name="UserName"></param>
        public async Task<WebServiceResult<bool>> Forgotpassword(string UserName)
        {
            // UserName is escaped for the query string, and the PlatForm value is the constant AppName,
            // so the server can tell which app asked for the reset mail.
            var url = ForgotpasswordUrl + Uri.EscapeDataString(UserName) + "&PlatForm="+ Constants.AppName.ToString();
            return await webService.PostAsync<bool>(url, "");
        }

        /// <summary>
        /// Confirms a password reset token for a user; both values go into the query string
        /// escaped and the POST body is empty.
        /// </summary>
        public async Task<WebServiceResult<bool>> ForgotpasswordToken(string UserName, string Token)
        {
            var url = ForgotpasswordTokenUrl + Uri.EscapeDataString(UserName) + "&ToolUserToken=" + Uri.EscapeDataString(Token);
            return await webService.PostAsync<bool>(url, "");
        }

        /// <summary>
        /// Posts to ResetPasswordUrl, which differs from the ResetPwdUrl used by ResetPassword,
        /// although both take a PasswordResetModel.
        /// </summary>
        public async Task<WebServiceResult<bool>> ResetToolUserPassword(PasswordResetModel passwordResetModel)
        {
            var content = JsonConvert.SerializeObject(passwordResetModel);
            return await webService.PostAsync<bool>(ResetPasswordUrl, content);
        }
        /// <summary>
        /// Get User Detail By ProductCode
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="productCode"></param>
        public async Task<WebServiceResult<bool>> GetUserDetailsByProductCodeAsync(string serialNumber, string productCode)
        {
            // The serial number fills the first query parameter and the product code is sent as
            // model_no; despite the method name, only a bool comes back.
            var url = GetUserDetailByProductCode + serialNumber + "&model_no=" + productCode;
            return await webService.GetAsync<bool>(url, "");
        }

        /// <summary>
        /// Get User Detail By AccessCode
        /// </summary>
        /// <param name="accessCode"></param>
        public async Task<WebServiceResult<AccessCodeModel>> GetUserDetailsByAccessCodeAsync(string accessCode)
        {
            // The access code is appended unescaped.
            var url = GetUserDetailByAccessCode + accessCode;
            return await webService.GetAsync<AccessCodeModel>(url, "");
        }
        /// <summary>
        /// SignUpApp
        /// </summary>
        /// <param name="userDetail"></param>
        public async Task<WebServiceResult<AccountModel>> SignUpForAppAsync(SignUpModel userDetail)
        {
            // Formatting.None only removes whitespace; the JSON content is the same as with the
            // default setting used elsewhere.
            var content = JsonConvert.SerializeObject(userDetail, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<AccountModel>(SignUpForApp, content);
        }
        /// <summary>
        /// ResetPwd
        /// </summary>
        /// <param name="userDetail"></param>
        public async Task<WebServiceResult<bool>> ResetPassword(PasswordResetModel userDetail)
        {
            var content = JsonConvert.SerializeObject(userDetail, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<bool>(ResetPwdUrl, content);
        }

        /// <summary>
        /// TagOwnerSignupComplete
        /// </summary>
        /// <param name="userDetail"></param>
        public async Task<WebServiceResult<bool>> TagOwnerSignUpCompleteAsync(SetUpAccountModel userDetail)
        {
            var content = JsonConvert.SerializeObject(userDetail, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<bool>(TagOwnerSignUpComplete, content);
        }

        /// <summary>
        /// Get CubeListing
        /// </summary>
        /// <param name="obj"></param>
        public async Task<WebServiceResult<ObservableCollection<CubeListModel>>> GetCubeList(FilterData obj)
        {
            var content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<ObservableCollection<CubeListModel>>(GetCubeListUrl, content);
        }

        /// <summary>
        /// Get ConfigurationListing
        /// </summary>
        /// <param name="Id"></param>
        public async Task<WebServiceResult<ObservableCollection<ConfigurationList>>> FetchConfigurationList(string Id)
        {
            // Id is a string here but an int in the neighbouring configuration calls; it is
            // appended unchanged, so null produces the bare prefix.
            var url = ConfigurationListUrl + Id;
            return await webService.GetAsync<ObservableCollection<ConfigurationList>>(url,"");
        }

        /// <summary>
        /// Change Configs
        /// </summary>
        /// <param name="obj"></param>
        public async Task<WebServiceResult<bool>> ChangeConfiguration(SaveConfigsetting obj)
        {
            var content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<bool>(SaveConfigurationUrl, content);
        }


        /// <summary>
        /// Current Configurations
        /// </summary>
        /// <param name="Id"></param>
        public async Task<WebServiceResult<SettingData>> CurrentConfiguration(int Id)
        {
            var url = CurrentConfigurationUrl + Id.ToString();
            return await webService.GetAsync<SettingData>(url, "");
        }

        /// <summary>
        /// Device Off Config
        /// </summary>
        /// <param name="Id"></param>
        public async Task<WebServiceResult<DeviceSwitchOffReq>> GetDeviceOffConfig(int Id)
        {
            var url = GetDeviceOffConfigUrl + Id.ToString();
            return await webService.GetAsync<DeviceSwitchOffReq>(url, "");
        }
        /// <summary>
        /// Cancel Device Off Configration
        /// </summary>
        /// <param name="Id"></param>
        public async Task<WebServiceResult<bool>> CancelDeviceOffConfigration(int Id)
        {
            var url = CancelDeviceOffConfigUrl + Id.ToString();
            return await webService.GetAsync<bool>(url, "");
        }

        /// <summary>
        /// Sends the same DeviceSwitchOffReq body to a different endpoint than
        /// LoraTagOnOffConfigration; the URL alone chooses between device and LoRa tag handling.
        /// </summary>
        public async Task<WebServiceResult<bool>> DeviceOnOffConfigration(DeviceSwitchOffReq obj)
        {
            var content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<bool>(DeviceOnOffConfigrationUrl, content);
        }

        /// <summary>
        /// Switches a LoRa tag on or off; the request model is shared with DeviceOnOffConfigration.
        /// </summary>
        public async Task<WebServiceResult<bool>> LoraTagOnOffConfigration(DeviceSwitchOffReq obj)
        {
            var content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<bool>(LoraTagOnOffConfigrationUrl, content);
        }
        /// <summary>
        /// Get Tag listing
        /// </summary>
        /// <param name="Id"></param>
        public async Task<WebServiceResult<ObservableCollection<LoraTagDetailsModel>>> LoraUserTagListApi(int Id)
        {
            var url = LoraUserTagListUrl + Id.ToString();
            return await webService.GetAsync<ObservableCollection<LoraTagDetailsModel>>(url, "");
        }


        /// <summary>
        /// The URL prefix ends in the user parameter, and DeviceID is appended as a second query
        /// parameter.
        /// </summary>
        public async Task<WebServiceResult<ObservableCollection<LinkTag>>> GetLinkTag(int userId ,int DeviceId)
        {
            
            var url = $"{GetLinkTagUrl}{userId}&DeviceID={DeviceId}";
            return await webService.GetAsync<ObservableCollection<LinkTag>>(url, "");
        }

        /// <summary>
        /// Save the Tag Link 
        /// </summary>
        /// <param name="obj"></param>
        public async Task<WebServiceResult<InputLinkTag>> SaveTagsLink(InputLinkTag obj)
        {
            var content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
            // The server echoes back an InputLinkTag, not a bool.
            return await webService.PostAsync<InputLinkTag>(SaveLinkTagUrl, content);
        }
        /// <summary>
        /// Get the  Alert List
        /// </summary>
        /// <param name="obj"></param>
        public async Task<WebServiceResult<ObservableCollection<AlertModel>>> GetAlertList(MyAlertInput obj)
        {
            var content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<ObservableCollection<AlertModel>>(AlertListUrl, content);
        }

        /// <summary>
        /// Send Message to assign agent 
        /// </summary>
        /// <param name="Date"></param>
        /// <param name="AlertId"></param>
        public async Task<WebServiceResult<string>> AlertToAgent(string Date ,int AlertId)
        {
            // The role comes from the stored "RoleID" preference, which is 0 when never saved. The
            // generic arguments fix the constructor order as (Date, AlertId, RoleID).
            var content = JsonConvert.SerializeObject(new AgentAlertModel<string, int, int>(Date, AlertId, Xamarin.Essentials.Preferences.Get("RoleID", 0)), Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<string>(AlerToagentUrl, content);
        }
        /// <summary>
        /// Get Message Inbox list
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="MessageType"></param>
        /// <param name="PageIndex"></param>
        public async Task<WebServiceResult<ObservableCollection<SentMailModel>>> GetMessageList(int UserId, int MessageType, int PageIndex)
        {
            // The page size is fixed at 10 records; PageIndex is passed through, so its base (0 or
            // 1) is whatever the server expects.
            var url = $"{MessageListUrl}{UserId}&type={MessageType}&PageIndex={PageIndex}&RecordPerPage=10";
            return await webService.GetAsync<ObservableCollection<SentMailModel>>(url, "");
        }
        /// <summary>
        /// Get country list
        /// </summary>
        public async Task<WebServiceResult<ObservableCollection<ItemModel>>> GetCountry()
        {
            return await webService.GetAsync<ObservableCollection<ItemModel>>(CountryUrl, "");
        }
        /// <summary>
        /// Get Draft List
        /// </summary>
        /// <param name="UserId"></param>

        public async Task<WebServiceResult<ObservableCollection<DraftModel>>> GetDraftList(int UserId)
        {
            var url = $"{DraftListUrl}{UserId}";
            return await webService.GetAsync<ObservableCollection<DraftModel>>(url, "");
        }
        /// <summary>
        /// Sent Message
        /// </summary>
        /// <param name="obj"></param>
        public async Task<WebServiceResult<bool>> SentMessage(SentMailModel obj)
        {
            var content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<bool>(SentUrl, content);
        }
        /// <summary>
        ///Draft Message
        /// </summary>
        /// <param name="obj"></param>
        public async Task<WebServiceResult<bool>> DraftMessage(SentMailModel obj)
        {
            var content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<bool>(DraftUrl, content);
        }
        /// <summary>
        /// Get User List
        /// </summary>
        /// <param name="userId"></param>
        public async Task<WebServiceResult<ObservableCollection<ItemModel>>> UserList(int userId)
        {
            var url = UserListUrl + userId.ToString();
            return await webService.GetAsync<ObservableCollection<ItemModel>>(url, "");
        }
        /// <summary>
        /// Delete Message
        /// </summary>
        /// <param name="MailId"></param>
        public async Task<WebServiceResult<bool>> DeleteMessage(string MailId)
        {
            // MailId is a string appended raw, while DeleteDraftMessage takes an int id plus
            // UserID.
            return await webService.PostAsync<bool>(DeleteMessageUrl + MailId, "");
        }
        /// <summary>
        /// Delete Draft Message
        /// </summary>
        /// <param name="MailId"></param>
        public async Task<WebServiceResult<bool>> DeleteDraftMessage(int MailId,int UserID)
        {
            var url = DeleteDraftMessageUrl + MailId.ToString() + "&UserID="+UserID.ToString();
            return await webService.PostAsync<bool>(url, "");
        }
        /// <summary>
        /// Message Count
        /// </summary>
        /// <param name="UserId"></param>
        public async Task<WebServiceResult<string>> MessageCount(int UserId)
        {
            var url = MessageCountUrl + UserId.ToString();
            // The count arrives as a string; callers must parse it themselves.
            return await webService.GetAsync<string>(url, "");
        }
        /// <summary>
        /// Read Message
        /// </summary>
        /// <param name="MailId"></param>
        public async Task<WebServiceResult<string>> ReadMessage(int MailId)
        {
            var url = ReadUrl + MailId.ToString();
            return await webService.GetAsync<string>(url, "");
        }
        /// <summary>
        /// Get Alert Details
        /// </summary>
        /// <param name="AlertId"></param>
        /// <param name="userId"></param>
        public async Task<WebServiceResult<AlertModel>> GetAlertDetails(string AlertId, int userId)
        {
            var url = AlertDetailUrl + AlertId + "&UserID=" + userId.ToString();
            return await webService.GetAsync<AlertModel>(url, "");
        }
        /// <summary>
        /// Delete Alert
        /// </summary>
        /// <param name="AlertId"></param>
        public async Task<WebServiceResult<bool>> DeleteAlert(List<int>AlertId)
        {
            // The body is a bare JSON array of ids, for example [3,8]; an empty list sends [].
            var content = JsonConvert.SerializeObject(AlertId, Newtonsoft.Json.Formatting.None);
            return await webService.PostAsync<bool>(AlertDeleteUrl, content);
        }
        /// <summary>
        /// My Active Device
        /// </summary>
        public async Task<WebServiceResult<ObservableCollection<AppTokenModel>>> MyActiveDeviceApi(string  SerialNo)
        {
            // The user comes from the "UserID" preference (0 when unset), not from a parameter;
            // SerialNo is appended unescaped.
            var url = MyActiveDeviceUrl + Preferences.Get("UserID", 0)+ "&SerialNo="+ SerialNo;
            return await webService.GetAsync<ObservableCollection<AppTokenModel>>(url, "");
        }

        /// <summary>
        /// LogOutActiveDevice
        /// </summary>
        public async Task<WebServiceResult<bool>> LogOutActiveDeviceApi(int devicetokenidx)
        {
            // Same endpoint as LogOutApi, but for any device token index rather than the current
            // one.
            var url = LogOutActiveDeviceUrl + devicetokenidx;
            return await webService.GetAsync<bool>(url, "");
        }

        /// <summary>
        /// PopUp
        /// </summary>
        /// <param name="popupFilter"></param>
        public async Task<WebServiceResult<bool>> GetPopup(PopupFilter popupFilter)
        {
            var content = JsonConvert.SerializeObject(popupFilter, Newtonsoft.Json.Formatting.None);
            // Despite the Get name, this is a POST of the filter, and it returns only a bool.
            return await webService.PostAsync<bool>(PopUpURL, content);
        }

        /// <summary>
        /// GetLinkTagNew
        /// </summary>
        /// <param name="userId"></param>
        public async Task<WebServiceResult<ObservableCollection<LoraTagDetailsModel>>> GetLinkTagNew(int userId)
        {
            // Returns LoraTagDetailsModel items, unlike GetLinkTag, which returns LinkTag items.
            var url = $"{GetLinkTagNewUrl}{userId}";
            return await webService.GetAsync<ObservableCollection<LoraTagDetailsModel>>(url, "");
        }

        /// <summary>
        /// UpdateUserPassword
        /// </summary>
        /// <param name="obj"></param>
        public async Task<WebServiceResult<bool>> UpdateUserPassword(ChangePass obj)
        {
            var content = JsonConvert.SerializeObject(obj);
            return await webService.PostAsync<bool>(UpdateUserPasswordUrl, content);
        }
        /// <summary>
        /// GetUserDetails
        /// </summary>
        /// <param name="UserId"></param>
        public async Task<WebServiceResult<UserDetailsModel>> GetUserDetails(int UserId)
        {
            var url = UserDetailUrl + UserId.ToString();
            return await webService.GetAsync<UserDetailsModel>(url, "");
        }
        /// <summary>
        /// GetAlertLocations
        /// </summary>
        /// <param name="Alertlog_id"></param>
        public async Task<WebServiceResult<List<GPSLocations>>> GetAlertLocations(int Alertlog_id)
        {
            var url = AlertLocationsUrl + Alertlog_id.ToString();
            // Returns a List rather than the ObservableCollection that the other list calls use.
            return await webService.GetAsync<List<GPSLocations>>(url, "");
        }

        /// <summary>
        /// UpdateUserProfile
        /// </summary>
        /// <param name="accountModelReq"></param>
        public async Task<WebServiceResult<UserDetailsModel>> UpdateUserProfile(UserDetailsModel accountModelReq)
        {
            var content = JsonConvert.SerializeObject(accountModelReq);
            // The server returns the updated profile in the same model type.
            return await webService.PostAsync<UserDetailsModel>(UpdateUserDetailsUrl, content);
        }
    }
}
