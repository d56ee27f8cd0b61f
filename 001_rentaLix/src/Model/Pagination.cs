using Prism.Mvvm;

namespace rentaLix.Model
{
   /// <summary>
   /// Derives from BindableBase, but its auto-properties raise no change notifications, so bound
   /// views do not refresh when they change. RecordPerPage alone is nullable, so an unset page size
   /// stays distinct from 0.
   /// </summary>
   public class Pagination : BindableBase
    {
        #region Properties
        /// <summary>
        /// Property to get and set Pageindex;
        /// </summary>
        public int PageIndex { get; set; }
        /// <summary>
        /// Property to get and Set TotalPage
        /// </summary>
        public int TotalPage { get; set; }
        /// <summary>
        /// Property to get and set Toltalrecords
        /// </summary>
        public int TotalRecords { get; set; }
        /// <summary>
        /// Property to get and set recordperpage
        /// </summary>
        public int? RecordPerPage { get; set; }
        /// <summary>
        /// Propery to get and set searchtext
        /// </summary>
        public string SearchText { get; set; }
        /// <summary>
        /// to get and set the order column name
        /// </summary>
        public string orderColumn { get; set; }
        /// <summary>
        /// to get and set the order value
        /// </summary>
        public string order { get; set; }
        #endregion
    }
 }
