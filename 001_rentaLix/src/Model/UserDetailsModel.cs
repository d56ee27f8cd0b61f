/*
 * Holds one user's profile, with CreatedBy inherited from BaseModel for the request that sends it
 * back.
 */
namespace rentaLix.Model
{
    /// <summary>
    /// The user's profile, read by FetchUserData and sent back by Update_UserData.
    /// </summary>
    public class UserDetailsModel : BaseModel
    {
        /// <summary>
        /// None of these values is checked here, so empty or null strings are kept as they are.
        /// </summary>
        public int User_Idx { get; set; }
        public string UserName { get; set; }
        public string FName { get; set; }
        public string LName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// Country and CountryId are separate fields, and nothing here keeps them in step.
        /// </summary>
        public int CountryId { get; set; }
        public string Email { get; set; }
        public string Mobile1 { get; set; }
        public string Mobile2 { get; set; }
        public string Sex { get; set; }
    }
}
