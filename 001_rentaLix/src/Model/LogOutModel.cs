/*
 * Holds the fields sent for one phone session: who is signed in, which app it is, and the phone
 * the app runs on.
 */
namespace rentaLix.Model
{
    /// <summary>
    /// The phone session saved by SaveAppToken1 after a login.
    /// </summary>
    public class LogOutModel
    {
        public bool IsCommonPassword { get; set; }
        public bool IsOnProduction { get; set; }
        public int UserID { get; set; }
        public AppNames AppName { get; set; }
        /// <summary>
        /// The token and the phone's details below are plain strings with no checks here, so empty
        /// or null values pass on unchanged.
        /// </summary>
        public string DeviceToken { get; set; }
        public string DeviceOS { get; set; }
        public string SerialNo { get; set; }
        public string AppVersion { get; set; }
        public string PhoneModel { get; set; }
        public string PhoneName { get; set; }
        public string Manufacturer { get; set; }
        public string VersionString { get; set; }
        public string Idiom { get; set; }
    }
}
