namespace rentaLix.Model
{
    /// <summary>
    /// The Data of CheckLogin: the bearer token and the user's account state.
    /// </summary>
    public class clsAccessToken
    {
        public string access_token { get; set; }
        public int User_Idx { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public int Roleid { get; set; }
        public bool IsSignUpCompleted { get; set; }
        public bool IsPasswordChanged { get; set; }
        public bool IsDefaultConfigSet { get; set; }
        public bool IsCommonPassword { get; set; }
        public string strDOB { get; set; }
        public string ContactNo { get; set; }
        public string Email { get; set; }
    }
}
