/*
 * Account set-up data in which every value is nullable or a reference, so unset fields stay null.
 * Date of birth is kept both as a DateTime? and as strDOB text, and the name both whole and split.
 */
using System;

namespace rentaLix.Model
{
    public class SetUpAccountModel : BaseModel
    {
        public bool? IsSignUpCompleted { get; set; }
        public string FullName { get; set; }
        public string FName { get; set; }
        public string LName { get; set; }
        public DateTime? DOB { get; set; }
        public string strDOB { get; set; }
        public string Email { get; set; }
        public string MobileNumber { get; set; }
        public string PostCode { get; set; }
        public int? UserID { get; set; }
        public int? CountryId { get; set; }
        public string Address { get; set; }
        public string CountryName { get; set; }
    }
}
