
/*
 * Bundles login, password-change, app-version and platform fields with update flags into one
 * object that has no logic of its own.
 */
namespace rentaLix.Model
{
    public class AccountModelReq
    {
        /// <summary>
        /// Null stays distinct from false here, and from every enum value in AppName; the two
        /// update flags below are plain bools that default to false.
        /// </summary>
        public bool? IsEntryAvailable { get; set; }
        public AppNames? AppName { get; set; }
        public string Username { get; set; }
        public string NewPassword { get; set; }
        public string Password { get; set; }
        public string CurrentVersion { get; set; }
        public string Platform { get; set; }
        public bool UpdateAvailable { get; set; }
        public bool UpdateRequired { get; set; }
    }
}
