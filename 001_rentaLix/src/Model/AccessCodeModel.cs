namespace rentaLix.Model
{
    /// <summary>
    /// The answer of GetUserDetailsByAccessCode, which no screen calls.
    /// </summary>
    public class AccessCodeModel : SignUpModel
    {
    }
}
