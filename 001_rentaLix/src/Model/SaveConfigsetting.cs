/*
 * Links a profile id to a device id, with a date-time held as a string.
 */
namespace rentaLix.Model
{
    public class SaveConfigsetting
    {
        public int profileid { get; set; }

        public int deviceid { get; set; }

        public string datetime { get; set; }
    }
}
