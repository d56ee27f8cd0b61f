// Stands in for the rentaLix backend's web API (every endpoint the app calls, GAPS.md part D) and the
// pages it serves on Constants.ImageUrl (alert photo, alert path, glossary, configuration, user popup, help screens).
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace RentalixServer;

/// <summary>A refused call: becomes the envelope's ErrorCode and ErrorMessage (and Data where the app reads it).</summary>
public class Refusal : Exception
{
    public int Code { get; }
    public object Payload { get; }
    public Refusal(int code, string message, object data = null) : base(message) { Code = code; Payload = data; }
}

/// <summary>One request: query and body readers plus the caller's user (from the bearer token).</summary>
public class Call
{
    public HttpContext Http;
    public JsonNode Body;
    public State S;
    public User User;
    public string Token;

    public string Q(string key) => Http.Request.Query[key].ToString().Trim();
    public int QInt(string key) => int.TryParse(Q(key), out int v) ? v : 0;
    public string B(string key) => Body is JsonObject o && o[key] is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : null;
    public int BInt(string key) => int.TryParse(B(key), out int v) ? v : 0;
    public bool BBool(string key) => bool.TryParse(B(key), out bool v) && v;

    /// <summary>A user id the app sends must be the caller's own.</summary>
    public void Own(string userId)
    {
        if (!string.IsNullOrEmpty(userId) && userId != User.User_Idx.ToString())
            throw new Refusal(3, "This account can only reach its own data.");
    }
    public Cube MyCube(int id) => S.Cubes.FirstOrDefault(c => c.device_idx == id && c.OwnerUserID == User.User_Idx)
        ?? throw new Refusal(2, "There is no such cube on this account.");
    public LoraTag MyLoraTag(int id) => S.LoraTags.FirstOrDefault(t => t.LoraTagID == id && t.OwnerUserID == User.User_Idx)
        ?? throw new Refusal(2, "There is no such LoRa tag on this account.");
    public bool IsMyDevice(int id) => S.Cubes.Any(c => c.device_idx == id && c.OwnerUserID == User.User_Idx)
        || S.LoraTags.Any(t => t.LoraTagID == id && t.OwnerUserID == User.User_Idx);
    public IEnumerable<Alert> MyAlerts() => S.Alerts.Where(a => IsMyDevice(a.device_idx));
    public Alert MyAlert(int id) => MyAlerts().FirstOrDefault(a => a.alertlog_idx == id) ?? throw new Refusal(2, "There is no such alert on this account.");
}

public static class Api
{
    static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonNodeOptions NodeOptions = new() { PropertyNameCaseInsensitive = true };

    static IResult Envelope(int code, string message, object data, int status = 200) =>
        Results.Json(new { ErrorCode = code, ErrorMessage = message, Data = data }, Json, statusCode: status);

    public static void Map(WebApplication app, State s)
    {
        void On(string method, string path, bool auth, Func<Call, object> handler) =>
            app.MapMethods(path, new[] { method }, async (HttpContext http) =>
            {
                string text = await new StreamReader(http.Request.Body).ReadToEndAsync();
                JsonNode body = null;
                try { if (text.Trim().Length > 0) body = JsonNode.Parse(text, NodeOptions); }
                catch (JsonException) { return Envelope(-1, "The request body is not valid JSON.", null, 400); }
                string auth0 = http.Request.Headers.Authorization.ToString();
                string token = auth0.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth0.Substring(7).Trim() : "";
                lock (s)
                {
                    var call = new Call { Http = http, Body = body, S = s, Token = token, User = s.UserByToken(token) };
                    if (auth && call.User == null) return Envelope(401, "You are not logged in, or this session has ended. Please log in again.", null, 401);
                    try { return Envelope(0, null, handler(call)); }
                    catch (Refusal r) { return Envelope(r.Code, r.Message, r.Payload); }
                    catch (Exception e) { return Envelope(-1, "The server could not handle this request: " + e.Message, null); }
                }
            });
        void Get(string path, bool auth, Func<Call, object> h) => On("GET", path, auth, h);
        void Post(string path, bool auth, Func<Call, object> h) => On("POST", path, auth, h);

        // ---- 3.1 Account, session and registration ----
        Post("api/common/CheckLogin", false, c =>
        {
            var u = s.Users.FirstOrDefault(x => Same(x.UserName, c.B("Username")));
            if (u == null || u.Password != c.B("Password")) throw new Refusal(1, "The user name or password is wrong.");
            return new
            {
                access_token = s.NewToken(u), u.User_Idx, u.UserName, u.FullName, u.Roleid, u.IsSignUpCompleted, u.IsPasswordChanged,
                u.IsDefaultConfigSet, IsCommonPassword = CommonPasswords.Contains(u.Password), u.strDOB, ContactNo = u.Mobile1, u.Email
            };
        });
        Post("api/common/SaveAppToken1", true, c =>
        {
            c.Own(c.B("UserID"));
            string serial = c.B("SerialNo"), fcm = c.B("DeviceToken");
            var mine = s.Sessions.Where(x => x.UserID == c.User.User_Idx);
            var session = !string.IsNullOrEmpty(serial) ? mine.FirstOrDefault(x => x.SerialNo == serial)
                : !string.IsNullOrEmpty(fcm) ? mine.FirstOrDefault(x => x.DeviceToken == fcm) : null;
            if (session == null)
            {
                session = new Session { DeviceToken_idx = s.Sessions.Select(x => x.DeviceToken_idx).DefaultIfEmpty(0).Max() + 1, UserID = c.User.User_Idx };
                s.Sessions.Add(session);
            }
            if (!string.IsNullOrEmpty(session.Token) && session.Token != c.Token) s.Tokens.Remove(session.Token);
            session.Token = c.Token; session.Active = true; session.LastLogin = State.Now;
            session.DeviceToken = fcm; session.SerialNo = serial; session.PhoneModel = c.B("PhoneModel"); session.PhoneName = c.B("PhoneName");
            session.Manufacturer = c.B("Manufacturer"); session.DeviceOS = c.B("DeviceOS"); session.AppVersion = c.B("AppVersion");
            return session.DeviceToken_idx;
        });
        Post("api/Account/CheckUserToken", false, c =>
        {
            if (c.User == null) throw new Refusal(1, "This session has ended.", new { DeviceToken = "" });
            var session = s.Sessions.FirstOrDefault(x => x.Token == c.Token);
            string fcm = c.B("DeviceToken");
            return new
            {
                DeviceToken = string.IsNullOrEmpty(fcm) ? c.Token : fcm, DeviceToken_idx = session?.DeviceToken_idx ?? 0,
                PhoneModel = session?.PhoneModel ?? c.B("PhoneModel"), IsActive = true, strLastLoginTime = State.Date(session?.LastLogin)
            };
        });
        Post("api/Account/CheckLatestAppVersion", false, c =>
        {
            Version.TryParse(c.B("CurrentVersion") ?? "", out var current);
            Version.TryParse(s.AppVersion.LatestVersion ?? "", out var latest);
            Version.TryParse(s.AppVersion.MinimumVersion ?? "", out var minimum);
            return new
            {
                AppName = 1, Platform = c.B("Platform"), CurrentVersion = s.AppVersion.LatestVersion,
                UpdateAvailable = current != null && latest != null && current < latest,
                UpdateRequired = current != null && minimum != null && current < minimum
            };
        });
        Get("api/common/LogOutActiveDevice", true, c =>
        {
            int idx = c.QInt("DeviceToken_idx");
            var session = idx == 0 ? s.Sessions.FirstOrDefault(x => x.Token == c.Token)
                : s.Sessions.FirstOrDefault(x => x.DeviceToken_idx == idx && x.UserID == c.User.User_Idx) ?? throw new Refusal(2, "There is no such phone on this account.");
            if (idx == 0) s.Tokens.Remove(c.Token);
            if (session != null)
            {
                if (!string.IsNullOrEmpty(session.Token)) s.Tokens.Remove(session.Token);
                session.Active = false; session.Token = "";
            }
            return true;
        });
        Get("api/common/MyActiveDevice", true, c =>
        {
            c.Own(c.Q("UserID"));
            string serial = c.Q("SerialNo");
            return s.Sessions.Where(x => x.UserID == c.User.User_Idx && x.Active)
                .Select(x => new
                {
                    x.DeviceToken, x.DeviceToken_idx, x.PhoneModel, x.SerialNo, x.Manufacturer, AppName = "dorneTor",
                    IsActive = x.Token == c.Token || (serial != "" && x.SerialNo == serial), strLastLoginTime = State.Date(x.LastLogin)
                }).OrderByDescending(x => x.IsActive).ToList();
        });
        Post("api/common/CheckUserPopup", true, c =>
        {
            c.Own(c.B("UserID"));
            if (!s.Popup.Enabled) throw new Refusal(1, "There is no notice to show.");
            return true;
        });
        Post("api/common/Forgotpassword", false, c =>
        {
            var u = UserNamed(s, c.Q("UserName"));
            u.ResetCode = Random.Shared.Next(100000, 1000000).ToString();
            s.SendMail(u.Email, "rentaLix password reset", $"Hello {u.FullName},\nyour verification code is {u.ResetCode}.\nEnter it in the app to choose a new password.");
            return true;
        });
        Post("api/common/ForgotpasswordToken", false, c =>
        {
            var u = UserNamed(s, c.Q("UserName"));
            if (string.IsNullOrEmpty(u.ResetCode) || u.ResetCode != c.Q("ToolUserToken")) throw new Refusal(1, "The verification code is wrong.");
            return true;
        });
        Post("api/common/ResetUserPassword", false, c =>
        {
            var u = UserNamed(s, c.B("UserName"));
            if (string.IsNullOrEmpty(u.ResetCode) || u.ResetCode != c.B("VerificationCode")?.Trim()) throw new Refusal(1, "The verification code is wrong.");
            u.Password = NewPassword(c.B("NewPassword"));
            u.ResetCode = null; u.IsPasswordChanged = true;
            return true;
        });
        Post("api/accountnew/ResetPassword", false, c =>
        {
            var u = UserNamed(s, c.B("UserName"));
            if (u.IsPasswordChanged && c.User != u) throw new Refusal(3, "Log in to change this password.");
            u.Password = NewPassword(c.B("NewPassword"));
            u.IsPasswordChanged = true;
            return true;
        });
        Post("api/common/UpdateUserPassword", true, c =>
        {
            c.Own(c.B("User_Idx"));
            if (c.User.Password != c.B("OldPassword")) throw new Refusal(1, "The current password is wrong.");
            c.User.Password = NewPassword(c.B("NewPassword"));
            return true;
        });
        Get("api/devicenew/IsDeviceInStock", false, c =>
        {
            if (Stock(s, c.Q("serial_no"), c.Q("model_no")) == null) throw new Refusal(1, "No device in stock has this serial number and product code.");
            return true;
        });
        Post("api/Account/dorneTorSignUpFromApp", false, c =>
        {
            var d = Stock(s, c.B("serial_no"), c.B("model_no")) ?? throw new Refusal(1, "No device in stock has this serial number and product code.");
            string fullName = Required(c.B("FullName"), "full name"), email = Email(s, c.B("Email"), null);
            string first = new string(fullName.Split(' ')[0].ToLowerInvariant().Where(char.IsLetter).Take(8).ToArray());
            if (first == "") first = "user";
            string userName = first;
            for (int n = 2; s.Users.Any(x => Same(x.UserName, userName)); n++) userName = first + n;
            var names = fullName.Split(' ', 2);
            var u = new User
            {
                User_Idx = s.Users.Max(x => x.User_Idx) + 1, UserName = userName, Password = Random.Shared.Next(100000, 1000000).ToString(),
                Roleid = 6, FName = names[0], LName = names.Length > 1 ? names[1] : "", Email = email, strDOB = Dob(c.B("strDOB")),
                IsSignUpCompleted = true, AgentID = s.Users.FirstOrDefault(x => x.Roleid == 3)?.User_Idx ?? 0
            };
            s.Users.Add(u);
            s.StockDevices.Remove(d);
            var now = State.Now;
            s.Cubes.Add(new Cube
            {
                device_idx = s.NextDeviceId(), OwnerUserID = u.User_Idx, FriendlyName = "Cube " + d.serial_no, model_no = d.model_no, serial_no = d.serial_no,
                fw_version = "1.3.5", init_date = now, LastUpdated = now, SimExpireDate = now.AddYears(2), BleActive = true,
                Settings = s.DefaultConfigs.FirstOrDefault()?.Settings.Copy() ?? new Settings(), cfg_changed = now
            });
            s.SendMail(email, "Welcome to rentaLix", $"Hello {u.FullName},\nyour account is ready.\nUser name: {u.UserName}\nPassword: {u.Password}\nYou will be asked to change the password when you first log in.");
            return new { u.UserName, Password = (string)null };
        });
        Post("api/AccountNew/TagOwnerSignUpComplete", false, c =>
        {
            var u = s.Users.FirstOrDefault(x => x.User_Idx == c.BInt("UserID")) ?? throw new Refusal(2, "There is no such account.");
            if (c.User != null && c.User != u) throw new Refusal(3, "This account can only reach its own data.");
            if (u.IsSignUpCompleted) throw new Refusal(1, "The sign-up of this account is already complete.");
            string fullName = Required(c.B("FullName"), "full name");
            u.Email = Email(s, c.B("Email"), u);
            u.strDOB = Dob(c.B("strDOB"));
            u.ZipCode = Required(c.B("PostCode"), "post code");
            u.CountryId = int.Parse(CountryOf(s, c.BInt("CountryId")).Value);
            var names = fullName.Split(' ', 2);
            u.FName = names[0]; u.LName = names.Length > 1 ? names[1] : "";
            u.Mobile1 = c.B("MobileNumber") ?? ""; u.AddressLine1 = c.B("Address") ?? "";
            u.IsSignUpCompleted = true;
            return true;
        });
        Get("api/AccountNew/FetchUserData", true, c =>
        {
            c.Own(c.Q("User_Idx"));
            return Profile(s, c.User);
        });
        Post("api/account/Update_UserData", true, c =>
        {
            c.Own(c.B("User_Idx"));
            var u = c.User;
            u.FName = Required(c.B("FName"), "first name");
            u.LName = c.B("LName") ?? "";
            u.Email = Email(s, c.B("Email"), u);
            u.CountryId = int.Parse(CountryOf(s, c.BInt("CountryId")).Value);
            u.AddressLine1 = c.B("AddressLine1") ?? ""; u.AddressLine2 = c.B("AddressLine2") ?? ""; u.ZipCode = c.B("ZipCode") ?? "";
            u.Mobile1 = c.B("Mobile1") ?? ""; u.Mobile2 = c.B("Mobile2") ?? "";
            u.Sex = Same(c.B("Sex"), "Male") ? "Male" : "Female";
            return Profile(s, u);
        });
        Get("api/common/GetCountryListForApp", false, c => s.Countries.Select(x => new { x.Text, x.Value }).ToList());

        // ---- 3.2 Cubes, configuration, BLE tags ----
        Post("api/device/GetOwnerCubeList", true, c =>
        {
            c.Own(c.B("UserID"));
            var cubes = s.Cubes.Where(x => x.OwnerUserID == c.User.User_Idx).OrderBy(x => x.device_idx).Select(x => CubeOut(x, c.User));
            return Page(cubes, c.BInt("PageNo"), c.BInt("RecordPerPage"));
        });
        Get("api/devicenew/FetchConfigurationProfileDetails", true, c =>
        {
            c.Own(c.Q("User_Idx"));
            return s.ConfigProfiles.Where(x => x.OwnerUserID == c.User.User_Idx).Select(x => new { x.ConfigurationName, x.DeviceCustomConfig_Idx }).ToList();
        });
        Post("api/devicenew/UpdateSettingByProfileID", true, c =>
        {
            var cube = c.MyCube(c.BInt("deviceid"));
            var profile = s.ConfigProfiles.FirstOrDefault(x => x.DeviceCustomConfig_Idx == c.BInt("profileid") && x.OwnerUserID == c.User.User_Idx)
                ?? throw new Refusal(2, "There is no such configuration profile on this account.");
            cube.Settings = profile.Settings.Copy();
            cube.cfg_changed = DateTime.TryParseExact(c.B("datetime"), "dd-MMM-yyyy hh:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : State.Now;
            return true;
        });
        Get("api/devicenew/CurrentDeviceConfig", true, c =>
        {
            var cube = c.MyCube(c.QInt("device_idx"));
            var o = JsonSerializer.SerializeToNode(cube.Settings).AsObject();
            o["strcfg_changed"] = State.Date(cube.cfg_changed);
            return o;
        });
        Get("api/Devicenew/GetDeviceOffConfig", true, c =>
        {
            int id = c.QInt("DeviceID");
            if (!c.IsMyDevice(id)) throw new Refusal(2, "There is no such cube or tag on this account.");
            var sc = Pending(s, id);
            return sc == null ? null : ScheduleOut(s, sc);
        });
        Post("api/device/DeviceOnOffConfigrationNew", true, c => SwitchOff(s, c.MyCube(c.BInt("DeviceId")).device_idx, c));
        Get("api/device/CancelDeviceOffConfig", true, c =>
        {
            var sc = s.Schedules.FirstOrDefault(x => x.AppConfig_idx == c.QInt("AppConfigID") && c.IsMyDevice(x.DeviceID))
                ?? throw new Refusal(2, "There is no such switch-off on this account.");
            s.Schedules.Remove(sc);
            return true;
        });
        Get("api/device/MyTagsList", true, c =>
        {
            c.Own(c.Q("UserID"));
            var cube = c.MyCube(c.QInt("DeviceID"));
            var list = s.BleTags.Where(t => t.OwnerUserID == c.User.User_Idx)
                .Select(t => new { t.ID, t.FriendlyName, t.SlaveType, IsSelected = t.DeviceID == cube.device_idx }).ToList();
            if (!cube.BleActive) throw new Refusal(1, "Bluetooth tags are not activated on this cube.", list);
            return list;
        });
        Post("api/Device/AddTagsToCubefromApp", true, c =>
        {
            var cube = c.MyCube(c.BInt("DeviceID"));
            var sent = c.Body?["objTags"] as JsonArray ?? new JsonArray();
            var ids = sent.Select(t => (int?)t?["ID"] ?? 0).ToList();
            var tags = ids.Select(id => s.BleTags.FirstOrDefault(t => t.ID == id && t.OwnerUserID == c.User.User_Idx)
                ?? throw new Refusal(2, $"Tag {id} is not on this account.")).ToList();
            var echo = new { objTags = tags.Select(t => new { t.ID, t.FriendlyName, t.SlaveType, IsSelected = true }).ToList(), DeviceID = cube.device_idx };
            if (cube.LinkNeedsApproval)
            {
                tags.ForEach(t => t.PendingDeviceID = cube.device_idx);
                throw new Refusal(1, "The link is waiting for approval.", echo);
            }
            // The popup's ticked list is the cube's links: a tag of this cube that was not sent (unticked) is
            // unlinked. The scanner sends its one tag unticked: it is added to the links.
            if (sent.All(t => (bool?)t?["IsSelected"] == true))
                foreach (var t in s.BleTags.Where(t => t.DeviceID == cube.device_idx && !tags.Contains(t))) t.DeviceID = 0;
            tags.ForEach(t => { t.DeviceID = cube.device_idx; t.PendingDeviceID = 0; });
            cube.BleActive = true;
            return echo;
        });
        Get("api/devicenew/ScanQRCode", true, c =>
        {
            c.Own(c.Q("UserID"));
            var tag = s.BleTags.FirstOrDefault(t => Mac(t.MacAddress) == Mac(c.Q("MacAddress"))) ?? throw new Refusal(2, "This QR code is not a known tag.");
            if (tag.OwnerUserID != 0 && tag.OwnerUserID != c.User.User_Idx) throw new Refusal(3, "This tag belongs to another account.");
            return new { FriendlyName = tag.OwnerUserID == 0 ? null : tag.FriendlyName, TagID = tag.ID, tag.MacAddress, UserID = c.User.User_Idx, Type = tag.SlaveType };
        });
        Post("api/devicenew/LinkTag", true, c =>
        {
            c.Own(c.B("UserID"));
            var tag = s.BleTags.FirstOrDefault(t => t.ID == c.BInt("TagID")) ?? throw new Refusal(2, "There is no such tag.");
            if (tag.OwnerUserID != 0 && tag.OwnerUserID != c.User.User_Idx) throw new Refusal(3, "This tag belongs to another account.");
            tag.FriendlyName = Required(c.B("FriendlyName"), "tag name");
            tag.OwnerUserID = c.User.User_Idx;
            return true;
        });
        Get("api/Device/GetDefaultConfigLib", true, c => s.DefaultConfigs.Select(x => new { x.Text, x.Value }).ToList());
        Post("api/Device/SaveDefaultTranmitterConfig", true, c =>
        {
            var lib = s.DefaultConfigs.FirstOrDefault(x => x.Value == c.BInt("DefaultConfigID").ToString()) ?? throw new Refusal(2, "There is no such default configuration.");
            foreach (var cube in s.Cubes.Where(x => x.OwnerUserID == c.User.User_Idx)) { cube.Settings = lib.Settings.Copy(); cube.cfg_changed = State.Now; }
            c.User.IsDefaultConfigSet = true;
            return true;
        });

        // ---- 3.3 LoRa tags ----
        object LoraTags(Call c) => s.LoraTags.Where(t => t.OwnerUserID == c.User.User_Idx)
            .Select(t => new { t.LoraTagID, t.FriendlyName, t.PID, t.NodeID, t.SensorSleepTime }).ToList();
        Get("api/deviceNew/MyTagsList", true, c => { c.Own(c.Q("UserID")); return LoraTags(c); });
        Get("api/devicenew/LoraUserTagList", true, c => { c.Own(c.Q("UserID")); return LoraTags(c); });
        Post("api/device/TagOffConfigration", true, c => SwitchOff(s, c.MyLoraTag(c.BInt("LoraTagID")).LoraTagID, c));
        Post("api/devicenew/TagOffConfigration", true, c => SwitchOff(s, c.MyLoraTag(c.BInt("LoraTagID") != 0 ? c.BInt("LoraTagID") : c.BInt("DeviceId")).LoraTagID, c));

        // ---- 3.4 Alerts ----
        Post("api/devicenew/MyAlertPost", true, c =>
        {
            c.Own(c.B("UserID"));
            int device = c.BInt("DeviceID");
            if (device != 0 && !c.IsMyDevice(device)) throw new Refusal(2, "There is no such cube or tag on this account.");
            var alerts = c.MyAlerts().Where(a => device == 0 || a.device_idx == device);
            if (DateTime.TryParse(c.B("FromDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var from)) alerts = alerts.Where(a => a.DeviceDate >= from);
            if (DateTime.TryParse(c.B("ToDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var to)) alerts = alerts.Where(a => a.DeviceDate < to.Date.AddDays(1));
            int size = c.BInt("RecordPerPage");
            return Page(alerts.OrderByDescending(a => a.DeviceDate).ThenByDescending(a => a.alertlog_idx), c.BInt("PageIndex"), size == 0 ? 20 : size)
                .Select(a => AlertOut(s, a)).ToList();
        });
        Get("api/devicenew/AlertDetails", true, c =>
        {
            c.Own(c.Q("UserID"));
            return AlertOut(s, c.MyAlert(c.QInt("alertlog_idx")));
        });
        Post("api/Device/DeleteAlertLogs", true, c =>
        {
            var ids = (c.Body as JsonArray ?? throw new Refusal(-1, "Send the alert ids as a list.")).Select(x => (int?)x ?? 0).ToHashSet();
            var doomed = c.MyAlerts().Where(a => ids.Contains(a.alertlog_idx)).ToList();
            if (doomed.Count == 0) throw new Refusal(2, "There is no such alert on this account.");
            s.Alerts.RemoveAll(doomed.Contains);
            return true;
        });
        Post("api/devicenew/escalatealert", true, c =>
        {
            var a = c.MyAlert(c.BInt("AlertId"));
            if (a.EscalateTo != null) throw new Refusal(1, "This alert was already sent to the agent.");
            int agent = a.EscalateToAgentID ?? c.User.AgentID;
            if (agent == 0) throw new Refusal(1, "No agent looks after this account.");
            a.EscalateTo = agent; a.EscalateToAgentID = agent; a.EscalateMethodInt = 2;
            a.EscalateByTime = DateTime.TryParseExact((c.B("Date") ?? "").Replace("PMPM", "PM").Replace("AMAM", "AM"), "dd-MMM-yyyy hh:mm:ss tt",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : State.Now;
            return "The alert was sent to the agent.";
        });

        // ---- 3.5 Messages and support ----
        Get("api/devicenew/GetDeviceMessages", true, c =>
        {
            c.Own(c.Q("UserId"));
            int box = c.QInt("type"), size = c.QInt("RecordPerPage");
            var mails = s.Mails.Where(m => m.OwnerID == c.User.User_Idx && m.Box == box).OrderByDescending(m => m.SendDate).ThenByDescending(m => m.MailID);
            return Page(mails, c.QInt("PageIndex"), size == 0 ? 10 : size).Select(m => MailOut(s, m)).ToList();
        });
        Get("api/Common/UpdateMessageReadStatus", true, c =>
        {
            var m = s.Mails.FirstOrDefault(x => x.MailID == c.QInt("MailID") && x.OwnerID == c.User.User_Idx && x.Box == 0)
                ?? throw new Refusal(2, "There is no such message in your inbox.");
            m.IsRead = true;
            return "Read";
        });
        Post("api/DeviceNew/DeleteMessage", true, c =>
        {
            string id = c.Q("id");
            int box = id.StartsWith("1") ? 0 : id.StartsWith("2") ? 1 : -1;
            int mailId = id.Length > 1 && int.TryParse(id.Substring(1), out int v) ? v : 0;
            var m = s.Mails.FirstOrDefault(x => x.MailID == mailId && x.Box == box && x.OwnerID == c.User.User_Idx)
                ?? throw new Refusal(2, "There is no such message.");
            s.Mails.Remove(m);
            return true;
        });
        Get("api/Common/FetchMessageUserList", true, c =>
        {
            c.Own(c.Q("UserID"));
            return Recipients(s, c.User).Select(u => new { Text = u.FullName, Value = u.User_Idx.ToString() }).ToList();
        });
        Post("api/Common/SendInMail", true, c =>
        {
            c.Own(c.B("SendBy"));
            string title = Required(c.B("Title"), "title"), body = Required(c.B("Body"), "message");
            var to = RecipientsOf(s, c);
            if (to.Count == 0) throw new Refusal(2, "Choose at least one recipient.");
            DateTime date = DateTime.TryParse(c.B("SendDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : State.Now;
            var ids = to.Select(u => u.User_Idx).ToList();
            int next = s.NextMailId();
            s.Mails.Add(new Mail { MailID = next++, OwnerID = c.User.User_Idx, Box = 1, Title = title, Body = body, SendDate = date, SenderID = c.User.User_Idx, ToIDs = ids, IsRead = true });
            foreach (var u in to)
                s.Mails.Add(new Mail { MailID = next++, OwnerID = u.User_Idx, Box = 0, Title = title, Body = body, SendDate = date, SenderID = c.User.User_Idx, ToIDs = ids });
            return true;
        });
        Post("api/Common/DraftSendInMail", true, c =>
        {
            c.Own(c.B("SendBy"));
            var to = RecipientsOf(s, c);
            s.Drafts.Add(new Draft
            {
                DraftMailID = s.Drafts.Select(x => x.DraftMailID).DefaultIfEmpty(0).Max() + 1, OwnerID = c.User.User_Idx, Title = c.B("Title"), Body = c.B("Body"),
                SendDate = DateTime.TryParse(c.B("SendDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null,
                To = string.Join(",", to.Select(u => u.User_Idx))
            });
            return true;
        });
        Get("api/Common/DraftMail", true, c =>
        {
            c.Own(c.Q("UserID"));
            return s.Drafts.Where(x => x.OwnerID == c.User.User_Idx).Select(x => new { x.DraftMailID, x.Title, x.Body, x.SendDate, SendBy = x.OwnerID, SendTo = x.To, AppearOn = 3 }).ToList();
        });
        Post("api/common/DeleteDraft", true, c =>
        {
            c.Own(c.Q("UserID"));
            var d = s.Drafts.FirstOrDefault(x => x.DraftMailID == c.QInt("DraftID") && x.OwnerID == c.User.User_Idx) ?? throw new Refusal(2, "There is no such draft.");
            s.Drafts.Remove(d);
            return true;
        });
        Get("api/devicenew/GetUnreadMessageCount", true, c =>
        {
            c.Own(c.Q("UserID"));
            return s.Mails.Count(m => m.OwnerID == c.User.User_Idx && m.Box == 0 && !m.IsRead).ToString();
        });
        Post("api/support/SupportMessage", true, c =>
        {
            int subject = c.BInt("Subject"), device = c.BInt("CubeOrTagID");
            if (subject < 1 || subject > 3) throw new Refusal(2, "Choose a subject.");
            string text = Required(c.B("Description"), "description");
            if (device != 0 && !c.IsMyDevice(device)) throw new Refusal(2, "There is no such cube or tag on this account.");
            var m = new SupportMessage
            {
                SupportMessageID = s.SupportMessages.Count + 1, UserID = c.User.User_Idx, Subject = subject, Description = text,
                HasPicture = !string.IsNullOrEmpty(c.B("BugPicture")), SendDate = State.Now, CubeOrTagID = device
            };
            s.SupportMessages.Add(m);
            Console.WriteLine($"---- support message {m.SupportMessageID} from {c.User.UserName} (subject {subject}, device {device}, picture {m.HasPicture}):\n{text}\n----");
            return true;
        });

        // ---- Pages on Constants.ImageUrl (and the help screens on BaseUrl) ----
        app.MapGet("dornetor/common/RenderImage", (HttpContext http) =>
        {
            string id = http.Request.Query["id"].ToString();
            int alertId = id.StartsWith("alert_", StringComparison.OrdinalIgnoreCase) && int.TryParse(id.Substring(6), out int v) ? v : 0;
            Alert a;
            lock (s) a = s.Alerts.FirstOrDefault(x => x.alertlog_idx == alertId && x.image_id);
            return a == null ? Results.NotFound() : Results.Bytes(Png.Make(96, 72, a.alertlog_idx, a.alert_type), "image/png");
        });
        app.MapGet("dornetor/deviceadmin/AlertPath", (HttpContext http) =>
        {
            lock (s)
            {
                var a = s.Alerts.FirstOrDefault(x => x.alertlog_idx.ToString() == http.Request.Query["AlertLog_id"].ToString());
                if (a == null) return Html("Alert path", "<p>There is no such alert.</p>", 404);
                var rows = string.Concat(GpsPath(s, a).Select(p => $"<tr><td>{E(State.Date(p.DeviceDate))}</td><td>{p.lat}</td><td>{p.lang}</td><td>{E(p.lSource)}</td></tr>"));
                return Html("Alert path", $"<h1>{E(DeviceName(s, a.device_idx))}</h1><p>{E(a.AlertType)} at {E(State.Date(a.DeviceDate))}</p>" +
                    (rows == "" ? "<p>No GPS positions for this alert.</p>" : $"<table><tr><th>Time</th><th>Latitude</th><th>Longitude</th><th>Source</th></tr>{rows}</table>"));
            }
        });
        app.MapGet("dornetor/deviceadmin/glossary", (HttpContext http) => HelpPage(s, "Glossary", http.Request.Query["lang"].ToString()));
        app.MapGet("dornetor/deviceadmin/Configuration", (HttpContext http) => HelpPage(s, "Configuration", http.Request.Query["lang"].ToString()));
        app.MapGet("dornetor/Home/userpopup", (HttpContext http) =>
        {
            lock (s)
            {
                var u = s.Users.FirstOrDefault(x => x.User_Idx.ToString() == http.Request.Query["Userid"].ToString());
                return Html(s.Popup.Title, $"<h1>{E(s.Popup.Title)}</h1><p>Hello {E(u?.FullName)},</p><p>{E(s.Popup.Text)}</p>");
            }
        });
        app.MapGet("HelpScreens/dorneTor/Android/{name}", (string name) =>
        {
            int i = Array.FindIndex(new[] { "myAlert.png", "Cubes.png", "menu.png", "Messages.png" }, n => Same(n, name));
            return i < 0 ? Results.NotFound() : Results.Bytes(Png.Make(72, 128, 1000 + i, i), "image/png");
        });
        app.MapFallback((HttpContext http) => Envelope(404, "There is no such address: " + http.Request.Path, null, 404));
    }

    static readonly HashSet<string> CommonPasswords = new() { "123456", "12345678", "password", "qwerty", "111111", "abc123" };

    static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

    static string Mac(string mac) => new string((mac ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

    static string Required(string value, string what) =>
        string.IsNullOrWhiteSpace(value) ? throw new Refusal(2, $"Please enter the {what}.") : value.Trim();

    static string NewPassword(string p) =>
        p == null || p.Length < 6 ? throw new Refusal(2, "The password must have at least 6 characters.") : p;

    static string Email(State s, string email, User self)
    {
        email = Required(email, "e-mail address");
        if (!email.Contains('@') || email.StartsWith("@") || email.EndsWith("@")) throw new Refusal(2, "The e-mail address is not valid.");
        if (s.Users.Any(u => u != self && Same(u.Email, email))) throw new Refusal(2, "This e-mail address is already used by another account.");
        return email;
    }

    static string Dob(string dob) =>
        DateTime.TryParse(Required(dob, "date of birth"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) && d < DateTime.Today
            ? d.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) : throw new Refusal(2, "The date of birth is not a valid date.");

    static Country CountryOf(State s, int id) =>
        s.Countries.FirstOrDefault(x => x.Value == id.ToString()) ?? throw new Refusal(2, "Please choose a country.");

    static User UserNamed(State s, string name) =>
        s.Users.FirstOrDefault(u => Same(u.UserName, name)) ?? throw new Refusal(1, "There is no account with this user name.");

    static StockDevice Stock(State s, string serial, string model) =>
        s.StockDevices.FirstOrDefault(d => Same(d.serial_no, serial) && Same(d.model_no, model));

    static IEnumerable<T> Page<T>(IEnumerable<T> items, int index, int size) =>
        size <= 0 ? items : items.Skip(Math.Max(index, 0) * size).Take(size);

    static object Profile(State s, User u) => new
    {
        u.User_Idx, u.UserName, u.FName, u.LName, u.AddressLine1, u.AddressLine2, u.ZipCode, u.CountryId,
        Country = s.Countries.FirstOrDefault(x => x.Value == u.CountryId.ToString())?.Text ?? "", u.Email, u.Mobile1, u.Mobile2, u.Sex, CreatedBy = u.User_Idx
    };

    static object CubeOut(Cube x, User owner) => new
    {
        x.device_idx, x.FriendlyName, x.model_no, x.serial_no, x.imei, x.iccid, x.fw_version, ModemType = "LTE-M", ModemTypeID = 1,
        x.init_date, strinit_date = State.Date(x.init_date), x.LastUpdated, strLastUpdated = State.Date(x.LastUpdated),
        x.SimExpireDate, strSimExpireDate = State.Date(x.SimExpireDate), OwnerUserID = owner.User_Idx, OwnerUserName = owner.UserName,
        state_code = 5, status_code = 1, IsNoteExists = false
    };

    /// <summary>The device's running switch-off, or null; a timed one that has run out is over.</summary>
    static Schedule Pending(State s, int deviceId)
    {
        s.Schedules.RemoveAll(x => !x.IsDevicePermanentOff && x.Started.AddHours(x.DeviceHours) <= State.Now);
        return s.Schedules.FirstOrDefault(x => x.DeviceID == deviceId);
    }

    static object ScheduleOut(State s, Schedule x) => new
    {
        x.AppConfig_idx, DeviceId = x.DeviceID, LoraTagID = s.LoraTags.Any(t => t.LoraTagID == x.DeviceID) ? x.DeviceID : 0, isDeviceEnable = true,
        x.DeviceHours, x.IsDevicePermanentOff, cfg_changed = x.Started, strcfg_changed = State.Date(x.Started),
        PendingTime = x.IsDevicePermanentOff ? (int?)null : (int)Math.Ceiling((x.Started.AddHours(x.DeviceHours) - State.Now).TotalMinutes),
        DeviceStatus = x.IsDevicePermanentOff ? "Permanent off" : "Switched off"
    };

    static bool SwitchOff(State s, int deviceId, Call c)
    {
        bool permanent = c.BBool("IsDevicePermanentOff");
        int hours = c.BInt("DeviceHours");
        if (!permanent && (hours < 1 || hours > 24)) throw new Refusal(2, "The hours must be between 1 and 24.");
        Pending(s, deviceId);
        s.Schedules.RemoveAll(x => x.DeviceID == deviceId);
        s.Schedules.Add(new Schedule
        {
            AppConfig_idx = s.Schedules.Select(x => x.AppConfig_idx).DefaultIfEmpty(0).Max() + 1, DeviceID = deviceId,
            DeviceHours = permanent ? 0 : hours, IsDevicePermanentOff = permanent, Started = State.Now
        });
        return true;
    }

    static string DeviceName(State s, int id) =>
        s.Cubes.FirstOrDefault(x => x.device_idx == id)?.FriendlyName ?? s.LoraTags.FirstOrDefault(t => t.LoraTagID == id)?.FriendlyName;

    static object AlertOut(State s, Alert a)
    {
        var cube = s.Cubes.FirstOrDefault(x => x.device_idx == a.device_idx);
        var lora = s.LoraTags.FirstOrDefault(t => t.LoraTagID == a.device_idx);
        var owner = s.Users.FirstOrDefault(u => u.User_Idx == (cube?.OwnerUserID ?? lora?.OwnerUserID));
        return new
        {
            a.alertlog_idx, a.device_idx, FriendlyName = cube?.FriendlyName ?? lora?.FriendlyName, serial_no = cube?.serial_no ?? lora?.PID?.ToString(),
            a.DeviceDate, strDeviceDate = State.Date(a.DeviceDate), a.alert_type, a.AlertType, a.AlertTypeIcon, a.image_id, a.Camera_Enable, a.Gps_enable,
            a.lat, a.lang, a.geo_coords, a.lSource, a.DegC, a.Battery, a.Signal, a.IsDetailAvailable, a.EscalateTo, a.EscalateToAgentID,
            a.EscalateMethodInt, a.EscalateByTime, a.SlaveFriendlyName, a.Sleep, a.WakeTime,
            OwnerFullName = owner?.FullName, owner?.AddressLine1, owner?.AddressLine2, owner?.Mobile1, owner?.Mobile2
        };
    }

    /// <summary>The GPS positions of the alert's device up to this alert, oldest first.</summary>
    static List<Alert> GpsPath(State s, Alert alert) => s.Alerts
        .Where(a => a.device_idx == alert.device_idx && a.DeviceDate <= alert.DeviceDate && (a.lat ?? 0) != 0 && (a.lang ?? 0) != 0)
        .OrderBy(a => a.DeviceDate).TakeLast(10).ToList();

    static IEnumerable<User> Recipients(State s, User me) =>
        s.Users.Where(u => u != me && u.IsSignUpCompleted).OrderBy(u => u.FullName);

    static List<User> RecipientsOf(State s, Call c)
    {
        var keys = (c.Body?["UserNameList"] as JsonArray)?.Select(x => x?.ToString()) ?? (c.B("To") ?? "").Split(',');
        return keys.Where(k => !string.IsNullOrWhiteSpace(k)).Distinct()
            .Select(k => Recipients(s, c.User).FirstOrDefault(u => u.User_Idx.ToString() == k.Trim()) ?? throw new Refusal(2, $"Recipient {k} is not known.")).ToList();
    }

    static object MailOut(State s, Mail m)
    {
        string Name(int id) => s.Users.FirstOrDefault(u => u.User_Idx == id)?.FullName ?? "";
        var sender = s.Users.FirstOrDefault(u => u.User_Idx == m.SenderID);
        return new
        {
            m.MailID, m.Title, m.Body, m.SendDate, strSendDate = m.SendDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture), m.IsRead,
            IsInbox = m.Box == 0, SendBy = m.SenderID.ToString(), From = sender?.UserName, To = string.Join(",", m.ToIDs), AppearOn = 3,
            FullName = m.Box == 0 ? Name(m.SenderID) : string.Join(", ", m.ToIDs.Select(Name)),
            DisplaySendBy = Name(m.SenderID), DisplaySendTo = string.Join(", ", m.ToIDs.Select(Name))
        };
    }

    static string E(string text) => WebUtility.HtmlEncode(text ?? "");

    static IResult Html(string title, string body, int status = 200) => Results.Content(
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{E(title)}</title></head><body>{body}</body></html>", "text/html; charset=utf-8", Encoding.UTF8, status);

    static IResult HelpPage(State s, string page, string lang)
    {
        lock (s)
        {
            var langs = s.Pages.TryGetValue(page, out var l) ? l : new();
            var rows = langs.TryGetValue(string.IsNullOrEmpty(lang) ? "en" : lang.ToLowerInvariant(), out var r) ? r : langs.GetValueOrDefault("en") ?? new();
            return Html(page, $"<h1>{E(page)}</h1><dl>{string.Concat(rows.Select(x => $"<dt>{E(x[0])}</dt><dd>{E(x[1])}</dd>"))}</dl>");
        }
    }
}

/// <summary>Small generated PNG placeholders (alert photos, help screens).</summary>
public static class Png
{
    static readonly uint[] Crc = Enumerable.Range(0, 256).Select(n =>
    {
        uint c = (uint)n;
        for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    /// <summary>An RGB image: a colour from the seed number, a darker frame and a diagonal stripe by kind.</summary>
    public static byte[] Make(int width, int height, int seed, int kind)
    {
        byte r = (byte)(60 + seed * 37 % 160), g = (byte)(60 + seed * 61 % 160), b = (byte)(60 + kind * 29 % 160);
        var raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            raw.WriteByte(0);
            for (int x = 0; x < width; x++)
            {
                bool dark = x < 3 || y < 3 || x >= width - 3 || y >= height - 3 || Math.Abs(x - y - kind * 4) < 3;
                raw.Write(dark ? new[] { (byte)(r / 3), (byte)(g / 3), (byte)(b / 3) } : new[] { r, g, b });
            }
        }
        var zipped = new MemoryStream();
        using (var z = new System.IO.Compression.ZLibStream(zipped, System.IO.Compression.CompressionLevel.Optimal, true)) raw.WriteTo(z);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var header = new byte[13];
        BigEndian(header, 0, (uint)width); BigEndian(header, 4, (uint)height);
        header[8] = 8; header[9] = 2;
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", zipped.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var head = new byte[8];
        BigEndian(head, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type).CopyTo(head, 4);
        s.Write(head);
        s.Write(data);
        uint c = 0xFFFFFFFF;
        foreach (byte x in head.Skip(4).Concat(data)) c = Crc[(c ^ x) & 0xFF] ^ (c >> 8);
        var tail = new byte[4];
        BigEndian(tail, 0, ~c);
        s.Write(tail);
    }
}
