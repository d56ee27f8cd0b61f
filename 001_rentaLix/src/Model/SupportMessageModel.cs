/*
 * Support message record holding text, an optional picture as raw bytes, the send date as both a
 * DateTime? and text, read and status fields, and an AppNames value in AppID.
 */
using System;
using rentaLix.Model;

namespace rentaLix.Model
{
    public class SupportMessageModel : BaseModel
    {
        public int SupportMessageID { get; set; }

        /// <summary>
        /// Subject is a single byte code, not text.
        /// </summary>
        public byte Subject { get; set; }

        public string Description { get; set; }

        public byte[] BugPicture { get; set; }

        public DateTime? SendDate { get; set; }
        public string strSendDate { get; set; }

        public int CubeOrTagID { get; set; }
        public string StatusName { get; set; }
        public bool IsImageExist { get; set; }
        public int? MessageImageID { get; set; }
        public bool IsRead { get; set; }
        public AppNames AppID { get; set; }
    }
}
