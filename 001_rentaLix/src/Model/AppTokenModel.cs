namespace rentaLix.Model
{
    /// <summary>
    /// A phone session of the user: CheckUserToken's answer and a row of MyActiveDevice.
    /// </summary>
    public class AppTokenModel : DeviceDetailsModel
    {
        public int DeviceToken_idx { get; set; }
        public bool IsActive { get; set; }
        public string strLastLoginTime { get; set; }
    }
}
