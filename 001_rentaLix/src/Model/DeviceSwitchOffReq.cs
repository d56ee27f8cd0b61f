using System;

namespace rentaLix.Model
{
    /// <summary>
    /// A switch-off schedule of a cube or LoRa tag: sent to set one, read back while pending.
    /// </summary>
    public class DeviceSwitchOffReq
    {
        public bool isDeviceEnable { get; set; }
        public int DeviceId { get; set; }
        public int LoraTagID { get; set; }
        public int DeviceHours { get; set; }
        public bool IsDevicePermanentOff { get; set; }
        public int AppConfig_idx { get; set; }
        public DateTime? cfg_changed { get; set; }
        public string strcfg_changed { get; set; }
        public int? PendingTime { get; set; }
        public string DeviceStatus { get; set; }
    }
}
