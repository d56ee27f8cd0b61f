/*
 * Sign-up input held as plain strings, including the date of birth as text instead of a DateTime.
 */
namespace rentaLix.Model
{
    public class SignUpModel
    {
        public string model_no { get; set; }
        public string serial_no { get; set; }
        public string AccessCode { get; set; }
        public string strDOB { get; set; }

        public string Email { get; set; }
        public string FullName { get; set; }
    }
}
