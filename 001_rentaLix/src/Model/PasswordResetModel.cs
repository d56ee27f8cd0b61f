/*
 * Request body for a password reset: the user name, the new password and the verification code.
 */
namespace rentaLix.Model
{
    public class PasswordResetModel
    {
        public string UserName { get; set; }
        public string NewPassword { get; set; }
        public string VerificationCode { get; set; }
        public bool IsSelfChanged { get; set; }
    }
}
