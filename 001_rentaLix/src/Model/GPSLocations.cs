/*
 * Holds one located point for an alert: coordinates, timestamps as strings, location source, an
 * optional radius and a title.
 */
namespace rentaLix.Model
{
    public class GPSLocations
    {
        public string FriendlyName { get; set; }
        public int alertlog_idx { get; set; }
        public int device_idx { get; set; }
        /// <summary>
        /// lat and lng are non-nullable, so a missing coordinate reads as 0; only Radius can be
        /// null.
        /// </summary>
        public decimal lat { get; set; }
        public decimal lng { get; set; }
        public string geo_coords { get; set; }
        public string strdevice_datetime { get; set; }
        public string strsystem_datetime { get; set; }
        public string LocationSrc { get; set; }
        public decimal? Radius { get; set; }
        public string Title { get; set; }
    }
}
