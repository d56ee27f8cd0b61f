/*
 * Carries paging and date-range criteria for fetching a device's alerts; PageIndex is optional and
 * the dates are strings.
 */
namespace rentaLix.Model
{
    public class MyAlertInput
    {
        public int RecordPerPage { get; set; }

        public string ToDate { get; set; }

        public int? PageIndex { get; set; }

        public int DeviceID { get; set; }

        public string FromDate { get; set; }

        public int UserID { get; set; }
    }
}
