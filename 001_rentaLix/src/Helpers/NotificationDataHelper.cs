/*
 * Holds a WebServiceManager created in its constructor and does nothing else with it.
 */
using rentaLix.Model;
using rentaLix.ServiceConfiguration;

namespace rentaLix.Helpers
{
    public class NotificationDataHelper
    {
        WebServiceManager webServiceManager;

        public NotificationDataHelper()
        {
            webServiceManager = new WebServiceManager();
        }
    }
}
