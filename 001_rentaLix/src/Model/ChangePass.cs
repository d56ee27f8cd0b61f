/*
 * Request body for a password change: the user, the old password and the new password.
 */
namespace rentaLix.Model
{
    public class ChangePass
    {
        public int User_Idx { get; set; }
        public string UserName { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
