/*
 * Carries a user name and password as two string properties with no validation.
 */
namespace rentaLix.Model
{
    public class AccountModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
