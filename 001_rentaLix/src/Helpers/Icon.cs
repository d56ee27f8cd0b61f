/*
 * Holds named string constants, each one an icon character, so UI code can refer to icons by name.
 * The later constants reuse earlier ones as aliases.
 */
namespace rentaLix.Helpers
{
    /// <summary>
    /// Because these values are const, they are copied into any assembly that compiles against
    /// them. A changed value reaches that assembly only after it is rebuilt.
    /// </summary>
    public static class dorneTorIcons
    {
        public const string Eye = "\uF208";
        public const string EyeOff = "\uF209";
        public const string Devices = "\uFFD0";
        public const string Home = "\uF2DC";
        public const string Logout = "\uF343";
        public const string HelpCircle = "\uF2D7";
        public const string Cube = "\uF175";
        public const string SwitchOff = "\uF522";
        public const string SwitchOn = "\uF521";
        public const string Message = "\uF365";
        public const string Help = "\uF2D6";
        public const string Navigation = "\uF390";
        public const string Settings = "\uF493";

        public const string BookInformationVariant = "\udb80\udc9a";
        public const string AlphaGCircleOutline = "ﯛ";
        public const string BellAlert = "ﴵ";
        public const string CubeOutline = "\uF1A7";
        public const string MessageImageOutline = "\udb80\udd97";
        public const string XboxControllerMenu = "﹒";

        public const string Menu = "\uF35C";
        public const string Bluetooth = "\uF0AF";
        public const string Cancel = "\uF15A";
        public const string Language = "\uF8B0";
        public const string DarkMode = "\uF301";
        public const string Video = "福";
        public const string MyAccount = "\uF004";

        /// <summary>
        /// Each alias takes its target's value, so editing a target changes every alias that points
        /// to it.
        /// </summary>
        public const string PasswordEyeOpen = EyeOff;
        public const string PasswordEyeClose = Eye;
        public const string SETTINGS = Settings;
        public const string GLOBE = Language;
        public const string CHAT = Message;
        public const string FILMSTRIP = Video;
        public const string Glossary = BookInformationVariant;
        public const string IMAGES = Cube;
        public const string SHELP = Help;
        public const string PROFILE = Logout;
    }
}
