/*
 * Describes a tag's ids, name, sensor sleep time and change text.
 */
namespace rentaLix.Model
{
    public class LoraTagDetailsModel : BaseModel
    {
        public int LoraTagID { get; set; }

        public int? PID { get; set; }

        public int? NodeID { get; set; }

        public string FriendlyName { get; set; }

        public int SensorSleepTime { get; set; }

        public string Changes { get; set; }

        /// <summary>
        /// Nullable, so null, true and false are three distinct states.
        /// </summary>
        public bool? TagSelected { get; set; }
    }
}
