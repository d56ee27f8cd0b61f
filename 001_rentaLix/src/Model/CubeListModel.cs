/*
 * Holds one device's listing fields: identifiers, modem and SIM details, firmware version, owner
 * and agent names, and state and status codes.
 */
using System;
using System.Net.Http.Headers;

namespace rentaLix.Model
{
   public class CubeListModel
    {
        #region Properties
        public int device_idx { get; set; }
        public string FriendlyName { get; set; }
        public int? ModemTypeID { get; set; }

        public string ModemType { get; set; }
        public string serial_no { get; set; }
        /// <summary>
        /// imei is a non-nullable long, so an absent value reads as 0.
        /// </summary>
        public long imei { get; set; }
        /// <summary>
        /// Each nullable date has a string twin (strinit_date, strLastUpdated, strSimExpireDate)
        /// that is set separately; nothing here keeps a pair in step.
        /// </summary>
        public DateTime? init_date { get; set; }
        public string strinit_date { get; set; }
        public string model_no { get; set; }
        public string iccid { get; set; }
        public string fw_version { get; set; }
        public DateTime? LastUpdated { get; set; }
        public string strLastUpdated { get; set; }
        public DateTime? SimExpireDate { get; set; }
        public string strSimExpireDate { get; set; }
        public int? CubeTypeID { get; set; }
        public int? OwnerUserID { get; set; }
        public string OwnerUserName { get; set; }
        public string AgentFullName { get; set; }
        public string AgentUserName { get; set; }
        public int? state_code { get; set; }
        public int? status_code { get; set; }
        public bool? IsNoteExists { get; set; }
        #endregion
    }
}
