/*
 * A flat set of flags, one for each cube feature, plus the time the configuration last changed,
 * held as text.
 */
namespace rentaLix.Model
{
    /// <summary>
    /// A cube's current configuration, one flag per setting.
    /// </summary>
    public class SettingData
    {
        /// <summary>
        /// Each flag defaults to false, so a flag missing from the JSON that fills this object
        /// reads as off.
        /// </summary>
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
        /// <summary>
        /// The change time stays a string, as in DeviceSwitchOffReq, and is not parsed into a date
        /// here.
        /// </summary>
        public string strcfg_changed { get; set; }
    }
}
