/*
 * Collects list-filter and paging criteria.
 */
using System;

namespace rentaLix.Model
{
   public class FilterData
    {
        #region Properties

        public string SearchText { get; set; }

        public Nullable<int> ActivityID { get; set; }

        public Nullable<int> state_code { get; set; }

        public string OwnerUserName { get; set; }

        public string strRegDateFrom { get; set; }

        public string strRegDateTo { get; set; }

        /// <summary>
        /// PageNo can be null, while UserID and RecordPerPage default to 0 when unset; the
        /// registration date range is held as strings.
        /// </summary>
        public Nullable<int> PageNo { get; set; }

        public int UserID { get; set; }

        public int RecordPerPage { get; set; }
        #endregion
    }
}
