namespace rentaLix.Model
{
    /// <summary>
    /// Body and answer of CheckLatestAppVersion; AccountModelReq carries the same members.
    /// </summary>
    public class AppDetails : AccountModelReq
    {
    }
}
