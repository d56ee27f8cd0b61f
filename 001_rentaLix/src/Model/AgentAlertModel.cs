namespace rentaLix.Model
{
    /// <summary>
    /// The escalatealert body: the escalation time, the alert and the sender's role.
    /// </summary>
    public class AgentAlertModel<TDate, TAlert, TRole>
    {
        public AgentAlertModel(TDate date, TAlert alertId, TRole roleId)
        {
            Date = date;
            AlertId = alertId;
            RoleID = roleId;
        }

        public TDate Date { get; set; }
        public TAlert AlertId { get; set; }
        public TRole RoleID { get; set; }
    }
}
