/*
 * Holds a Bluetooth device's name, id and MAC address as strings.
 */
namespace rentaLix.Model
{
    public class BluetoohModel
    {
        public string DeviceName { get; set; }
        public string DeviceId { get; set; }
        public string DeviceMACAddress { get; set; }
	}
}
