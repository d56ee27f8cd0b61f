/*
 * Carries an app name, user ID and device token as plain settable properties.
 */
using rentaLix.Model;

namespace rentaLix.Popup
{
    public class PopupFilter
    {
        public AppNames AppName { get; set; }
        public int UserID { get; set; }
        public int DeviceToken { get; set; }

        public PopupFilter()
        {

        }
    }
}
