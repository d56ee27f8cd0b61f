/*
 * Describes a device accessory with owner and tag fields and a list of selected ids.
 */
using System;
using System.Collections.Generic;

namespace rentaLix.Model
{
   public class DeviceAccessories: BaseModel
    {
        public string FriendlyName { get; set; }
        public string MacAddress { get; set; }
        public int? UserID { get; set; }
        public string Type { get; set; }
        public string UserName { get; set; }
        public int TagID { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check unless it is
        /// reassigned.
        /// </summary>
        public List<int> SelectedIDx { get; set; } = new List<int>();
    }
}
