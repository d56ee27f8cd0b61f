namespace rentaLix.DependencyServices
{
    /// <summary>
    /// Platform implementation places a call to the number.
    /// </summary>
    public interface IPhoneCall
    {
        void MakeQuickCall(string PhoneNumber);
    }
}
