namespace rentaLix.Model
{
    /// <summary>
    /// A BLE tag of the user; IsSelected means linked to the cube.
    /// </summary>
    public class LinkTag
    {
        public int ID { get; set; }
        public string FriendlyName { get; set; }
        public string SlaveType { get; set; }
        public bool IsSelected { get; set; }
    }
}
