/*
 * Groups a device token, serial number, phone model, manufacturer and app name as plain strings.
 */
namespace rentaLix.Model
{
    public class DeviceDetailsModel
    {
        public string DeviceToken { get; set; }

        public string SerialNo { get; set; }

        public string PhoneModel { get; set; }

        public string Manufacturer { get; set; }

        public string AppName { get; set; }
    }
}
