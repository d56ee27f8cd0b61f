// Stands in for the rentaLix backend's data store: everything the stand-in server knows, kept in memory
// and loaded from seed.json (one instance per started server).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RentalixServer;

public class Settings
{
    public bool chkCamera { get; set; }
    public bool chkMovementSensonPIR { get; set; }
    public bool chkShockSensor { get; set; }
    public bool chkTemperatureRange { get; set; }
    public bool chkGPS { get; set; }
    public bool chkForcedAlert { get; set; }
    public bool chkDeviceLCDDisplayMode { get; set; }
    public bool chkSounder { get; set; }
    public bool chkSwitchOffAlerts { get; set; }
    public bool chkActiveTime { get; set; }
    public bool chkSwitchOnAlerts { get; set; }
    public bool chkBatchAlertUpload { get; set; }
    public bool chkBluetoothLowEnergy { get; set; }
    public Settings Copy() => (Settings)MemberwiseClone();
}

public class User
{
    public int User_Idx { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    public int Roleid { get; set; }
    public string FName { get; set; }
    public string LName { get; set; }
    public string Email { get; set; }
    public string Mobile1 { get; set; }
    public string Mobile2 { get; set; }
    public string AddressLine1 { get; set; }
    public string AddressLine2 { get; set; }
    public string ZipCode { get; set; }
    public int CountryId { get; set; }
    public string Sex { get; set; }
    public string strDOB { get; set; }
    public bool IsSignUpCompleted { get; set; }
    public bool IsPasswordChanged { get; set; }
    public bool IsDefaultConfigSet { get; set; }
    public string ResetCode { get; set; }
    public int AgentID { get; set; }
    public string FullName => ((FName ?? "") + " " + (LName ?? "")).Trim();
}

public class Country { public string Text { get; set; } public string Value { get; set; } }

public class StockDevice { public string serial_no { get; set; } public string model_no { get; set; } }

public class Cube
{
    public int device_idx { get; set; }
    public int OwnerUserID { get; set; }
    public string FriendlyName { get; set; }
    public string model_no { get; set; }
    public string serial_no { get; set; }
    public long imei { get; set; }
    public string iccid { get; set; }
    public string fw_version { get; set; }
    public DateTime? init_date { get; set; }
    public DateTime? LastUpdated { get; set; }
    public DateTime? SimExpireDate { get; set; }
    public bool BleActive { get; set; }
    public bool LinkNeedsApproval { get; set; }
    public Settings Settings { get; set; }
    public DateTime? cfg_changed { get; set; }
}

public class ConfigProfile { public int DeviceCustomConfig_Idx { get; set; } public int OwnerUserID { get; set; } public string ConfigurationName { get; set; } public Settings Settings { get; set; } }

public class DefaultConfig { public string Value { get; set; } public string Text { get; set; } public Settings Settings { get; set; } }

public class BleTag
{
    public int ID { get; set; }
    public int OwnerUserID { get; set; }
    public string FriendlyName { get; set; }
    public string SlaveType { get; set; }
    public string MacAddress { get; set; }
    public int DeviceID { get; set; }
    public int PendingDeviceID { get; set; }
}

public class LoraTag
{
    public int LoraTagID { get; set; }
    public int OwnerUserID { get; set; }
    public string FriendlyName { get; set; }
    public int? PID { get; set; }
    public int? NodeID { get; set; }
    public int SensorSleepTime { get; set; }
}

/// <summary>A switch-off of a cube or LoRa tag (they share one id space); MinutesAgo only places the seed's ones in time.</summary>
public class Schedule
{
    public int AppConfig_idx { get; set; }
    public int DeviceID { get; set; }
    public int DeviceHours { get; set; }
    public bool IsDevicePermanentOff { get; set; }
    public int MinutesAgo { get; set; }
    public DateTime Started { get; set; }
}

public class Alert
{
    public int alertlog_idx { get; set; }
    public int device_idx { get; set; }
    public DateTime DeviceDate { get; set; }
    public int alert_type { get; set; }
    public string AlertType { get; set; }
    public string AlertTypeIcon { get; set; }
    public bool image_id { get; set; }
    public bool? Camera_Enable { get; set; }
    public bool? Gps_enable { get; set; }
    public decimal? lat { get; set; }
    public decimal? lang { get; set; }
    public string geo_coords { get; set; }
    public string lSource { get; set; }
    public int? DegC { get; set; }
    public int? Battery { get; set; }
    public int? Signal { get; set; }
    public bool IsDetailAvailable { get; set; }
    public int? EscalateTo { get; set; }
    public int? EscalateToAgentID { get; set; }
    public byte? EscalateMethodInt { get; set; }
    public DateTime? EscalateByTime { get; set; }
    public string SlaveFriendlyName { get; set; }
    public int Sleep { get; set; }
    public int? WakeTime { get; set; }
}

/// <summary>One mailbox entry: Box 0 = inbox of OwnerID, 1 = sent items of OwnerID.</summary>
public class Mail
{
    public int MailID { get; set; }
    public int OwnerID { get; set; }
    public int Box { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
    public DateTime SendDate { get; set; }
    public int SenderID { get; set; }
    public List<int> ToIDs { get; set; } = new();
    public bool IsRead { get; set; }
}

public class Draft
{
    public int DraftMailID { get; set; }
    public int OwnerID { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
    public DateTime? SendDate { get; set; }
    public string To { get; set; }
}

/// <summary>A phone the user logged in on (SaveAppToken1); Token is the bearer token bound to it.</summary>
public class Session
{
    public int DeviceToken_idx { get; set; }
    public int UserID { get; set; }
    public string Token { get; set; }
    public bool Active { get; set; }
    public string DeviceToken { get; set; }
    public string SerialNo { get; set; }
    public string PhoneModel { get; set; }
    public string PhoneName { get; set; }
    public string Manufacturer { get; set; }
    public string DeviceOS { get; set; }
    public string AppVersion { get; set; }
    public DateTime LastLogin { get; set; }
}

public class AppVersionInfo { public string LatestVersion { get; set; } public string MinimumVersion { get; set; } }

public class PopupInfo { public bool Enabled { get; set; } public string Title { get; set; } public string Text { get; set; } }

public class SupportMessage
{
    public int SupportMessageID { get; set; }
    public int UserID { get; set; }
    public int Subject { get; set; }
    public string Description { get; set; }
    public bool HasPicture { get; set; }
    public DateTime SendDate { get; set; }
    public int CubeOrTagID { get; set; }
}

/// <summary>An e-mail the backend "sent": printed on the console and kept here.</summary>
public record OutMail(string To, string Subject, string Body);

public class State
{
    public List<User> Users { get; set; } = new();
    public List<Country> Countries { get; set; } = new();
    public List<StockDevice> StockDevices { get; set; } = new();
    public List<Cube> Cubes { get; set; } = new();
    public List<ConfigProfile> ConfigProfiles { get; set; } = new();
    public List<DefaultConfig> DefaultConfigs { get; set; } = new();
    public List<BleTag> BleTags { get; set; } = new();
    public List<LoraTag> LoraTags { get; set; } = new();
    public List<Schedule> Schedules { get; set; } = new();
    public List<Alert> Alerts { get; set; } = new();
    public List<Mail> Mails { get; set; } = new();
    public List<Draft> Drafts { get; set; } = new();
    public List<Session> Sessions { get; set; } = new();
    public AppVersionInfo AppVersion { get; set; } = new();
    public PopupInfo Popup { get; set; } = new();
    /// <summary>Page name → language → [term, text] rows (glossary and configuration help).</summary>
    public Dictionary<string, Dictionary<string, List<string[]>>> Pages { get; set; } = new();
    public List<SupportMessage> SupportMessages { get; set; } = new();
    /// <summary>Bearer token → user id.</summary>
    [JsonIgnore] public Dictionary<string, int> Tokens { get; } = new();
    [JsonIgnore] public List<OutMail> Outbox { get; } = new();

    public static State Load(string path)
    {
        var state = JsonSerializer.Deserialize<State>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        DateTime now = Now;
        // The seed's history is moved in time as a whole so that its newest alert happened just now.
        TimeSpan shift = state.Alerts.Count > 0 ? now - state.Alerts.Max(a => a.DeviceDate) : TimeSpan.Zero;
        foreach (var a in state.Alerts) { a.DeviceDate += shift; a.EscalateByTime += shift; }
        foreach (var c in state.Cubes) { c.init_date += shift; c.LastUpdated += shift; c.SimExpireDate += shift; c.cfg_changed += shift; }
        foreach (var m in state.Mails) m.SendDate += shift;
        foreach (var s in state.Sessions) s.LastLogin += shift;
        foreach (var s in state.Schedules) s.Started = now.AddMinutes(-s.MinutesAgo);
        foreach (var s in state.Sessions.Where(s => s.Active && !string.IsNullOrEmpty(s.Token))) state.Tokens[s.Token] = s.UserID;
        return state;
    }

    public static DateTime Now
    {
        get { var n = DateTime.Now; return new DateTime(n.Year, n.Month, n.Day, n.Hour, n.Minute, n.Second); }
    }

    public static string Date(DateTime? d) => d?.ToString("dd-MMM-yyyy hh:mm tt", CultureInfo.InvariantCulture);

    public User UserByToken(string token) =>
        !string.IsNullOrEmpty(token) && Tokens.TryGetValue(token, out int id) ? Users.FirstOrDefault(u => u.User_Idx == id) : null;

    public string NewToken(User u)
    {
        string token = Guid.NewGuid().ToString("N");
        Tokens[token] = u.User_Idx;
        return token;
    }

    public void SendMail(string to, string subject, string body)
    {
        Outbox.Add(new OutMail(to, subject, body));
        Console.WriteLine($"---- e-mail to {to}: {subject}\n{body}\n----");
    }

    /// <summary>Next free id of a device; cubes and LoRa tags share the id space.</summary>
    public int NextDeviceId() => Cubes.Select(c => c.device_idx).Concat(LoraTags.Select(t => t.LoraTagID)).DefaultIfEmpty(100).Max() + 1;

    public int NextMailId() => Mails.Select(m => m.MailID).DefaultIfEmpty(0).Max() + 1;
}
