/*
 * Describes one device alert for display. Raw fields from the alert record sit beside computed
 * properties that turn battery, signal, temperature, location and escalation values into glyph
 * strings and hex colour strings. Several icon getters also write a matching colour property as a
 * side effect. BatteryIconColor, SignelIconColor and EscalateImageColor therefore hold a value
 * only after BatteryIcon, SignelIcon and EscalateImage have been read. The computed getters
 * recompute on every read, and their setters discard whatever is assigned. IsCheckBox and Opacity
 * store through the base class's SetProperty.
 */
using System;
using rentaLix.AppResource;
using Xamarin.Forms;

namespace rentaLix.Model
{
    public class AlertModel : BaseModel
    {
        #region Properties
        /// <summary>
        /// To Get and Set Temerature Icon Symbol
        /// </summary>
        public string TemperaturIcon { get; set; } = "\uF50F";
        public int alertlog_idx { get; set; }
        public int device_idx { get; set; }
        public string FriendlyName { get; set; }
        public decimal? lat { get; set; }
        public decimal? lang { get; set; }
        public bool? Camera_Enable { get; set; }
        public bool? Gps_enable { get; set; }
        public int? WakeTime { get; set; }
        public int? CountDown { get; set; }
        public int alert_type { get; set; }
        public string serial_no { get; set; }
        public int? DegC { get; set; }
        public string geo_coords { get; set; }
        public int? EscalateToAreaManager { get; set; }
        public int? Signal { get; set; }
        public int? Battery { get; set; }
        /// <summary>
        /// DeviceDate and strDeviceDate are set independently, and nothing in this class derives
        /// one from the other.
        /// </summary>
        public DateTime DeviceDate { get; set; }
        public string strDeviceDate { get; set; }
        public int? EscalateToAgentID { get; set; }
        public int? EscalateTo { get; set; }
        public bool image_id { get; set; }
        public string lSource { get; set; }
        public string SlaveFriendlyName { get; set; }
        public int Sleep { get; set; }
        /// <summary>
        /// Formats DegC followed by ".C", so 25 gives "25.C"; a null DegC formats as empty and
        /// gives just ".C".
        /// </summary>
        public string DisplayDegC { get { return string.Format("{0}.C", DegC); } set { } }
        /// <summary>
        /// A null Signal concatenates as empty, so the text is then just "%", while 80 gives "80%";
        /// DisplayBattery behaves the same way.
        /// </summary>
        public string DisplaySignal { get { return Signal + "%"; } set { } }
        public string DisplayBattery { get { return Battery + "%"; } set { } }
        public string EscalateImageColor { get; set; }
        public string SignelIconColor { get; set; }
        public string BatteryIconColor { get; set; }
        public string AlertTypeIconColor { get; set; }
        public bool IsGpsIcon { get; set; }
        public bool Imagepower { get; set; }
        public bool Iconpower { get; set; }
        public bool IsDetailAvailable { get; set; }
        public DateTime? EscalateByTime { get; set; }
        private bool isCheckBox;
        public bool IsCheckBox
        {
            get { return isCheckBox; }
            set
            {
                SetProperty(ref isCheckBox, value, "IsCheckBox");
            }
        }
        /// <summary>
        /// Each read overwrites the field from IsDetailAvailable, giving white when it is true and
        /// red when it is false, so the value returned depends only on that flag.
        /// </summary>
        private Color _Opacity;
        public Color Opacity
        {
            get
            {
                if (IsDetailAvailable)
                {
                  
                    _Opacity = Color.White;
                }
                else
                {
                    _Opacity = Color.Red;
                }
                return _Opacity;
            }
            set
            {
                SetProperty(ref _Opacity, value, "Opacity");
            }
        }
        public string GpsIcon
        {
            get
            {
                // A null geo_coords is not equal to "" and also passes this test; only an empty
                // string returns early.
                if (geo_coords != "")
                {
                    if (lSource != null)
                    {
                        // Reading GpsIcon sets IsGpsIcon to true whenever lSource is present, and
                        // this getter never sets it back to false.
                        IsGpsIcon = true;
                        // The comparison ignores case, so "GPS" and "Gps" both take the first
                        // glyph, and any other non-null source takes the second.
                        if (lSource.ToLower() == "gps")
                        {
                            return "\uF471";
                        }
                        else
                        {
                            return "\uF43B";
                        }
                    }
                    return "";
                }
                else
                {
                    return "";
                }
            }
            set { }
        }
        public string AlertTypeIcon { get; set; }
        public string AlertType { get; set; }
        public string BatteryIcon
        {
            get
            {
                // The bands are at most 10, 11 to 40, 41 to 70 and above 70, so 40 picks dark red
                // and 41 picks orange. A null Battery fails every comparison and falls through to
                // the green branch.
                if (Battery <= 10)
                {
                    BatteryIconColor = Color.Red.ToHex();
                    return "\uF07A";
                }
                else if (Battery > 10 && Battery <= 40)
                {
                    BatteryIconColor = Color.DarkRed.ToHex();
                    return "\uF07D";
                }
                else if (Battery > 40 && Battery <= 70)
                {
                    BatteryIconColor = Color.Orange.ToHex();
                    return "\uF080";
                }
                else
                {
                    BatteryIconColor = Color.Green.ToHex();
                    return "\uF079";
                }
            }
            set { }
        }
        /// <summary>
        /// Starts true and is never derived from Battery anywhere in this class.
        /// </summary>
        public bool IsLowBattery { get; set; } = true;
        public string SignelIcon
        {
            get
            {
                // Uses the same four bands as BatteryIcon and sets SignelIconColor on each read; a
                // null Signal also ends in the green branch.
                if (Signal <= 10)
                {
                    SignelIconColor = Color.Red.ToHex();
                    return "冷";
                }
                else if (Signal > 10 && Signal <= 40)
                {
                    SignelIconColor = Color.DarkRed.ToHex();
                    return "爛";
                }
                else if (Signal > 40 && Signal <= 70)
                {
                    SignelIconColor = Color.Orange.ToHex();
                    return "嵐";
                }
                else
                {
                    SignelIconColor = Color.Green.ToHex();
                    return "蠟";
                }
            }
            set { }
        }
        public string TemperaturIconColor
        {
            get
            {
                // Uses the same bands as the battery, but the colours rise from sky blue to dark
                // red; a null DegC fails every test and returns dark red.
                if (DegC <= 10)
                {
                    return Color.SkyBlue.ToHex();
                }
                else if (DegC > 10 && DegC <= 40)
                {
                    return Color.Green.ToHex();
                }
                else if (DegC > 40 && DegC <= 70)
                {
                    return Color.Red.ToHex();
                }
                else
                {
                    return Color.DarkRed.ToHex();
                }
            }
            set { }
        }
        public string EscalateImage
        {
            get
            {
                // An agent id with no EscalateTo gives the red glyph. When both are null, the
                // getter returns an empty string and leaves EscalateImageColor unchanged.
                if (EscalateTo == null && EscalateToAgentID != null)
                {
                    EscalateImageColor = Color.Red.ToHex();
                    return "\uF055";
                }
                if (EscalateTo != null)
                {
                    // Any EscalateMethodInt other than Auto (1), null included, gives orange with
                    // the same icon.
                    if (EscalateMethodInt == (byte)EscalateMethod.Auto)
                    {
                        EscalateImageColor = Color.Green.ToHex();
                        return "\uF05E";
                    }
                    else
                    {
                        EscalateImageColor = Color.Orange.ToHex();
                        return "\uF05E";
                    }
                }
                return "";
            }
            set { }
        }
        public string Mobile2 { get; set; }
        public string Mobile1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine1 { get; set; }
        public string OwnerFullName { get; set; }
        /// <summary>
        /// EscalateImage compares this value with EscalateMethod.Auto cast to byte to choose
        /// between green and orange.
        /// </summary>
        public byte? EscalateMethodInt { get; set; }
        #endregion
    }
}
