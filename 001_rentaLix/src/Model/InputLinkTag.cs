/*
 * Pairs a device id with a list of LinkTag items; the list starts null.
 */
using System.Collections.Generic;

namespace rentaLix.Model
{
    public class InputLinkTag
    {
        public List<LinkTag> objTags { get; set; }

        public int DeviceID { get; set; }
    }
}
