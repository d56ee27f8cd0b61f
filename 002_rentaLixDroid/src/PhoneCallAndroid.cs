/*
 * Places a phone call directly once the phone permission is granted. It shows a popup when the
 * permission is refused, and a native alert dialog with the exception text if anything throws.
 */
using Android.Content;
using System;
using rentaLix.DependencyServices;
using rentaLix.GlobalPopUpAndLoading;
using rentaLix.Helpers;
using Xamarin.Forms;

using Permissions = Xamarin.Essentials.Permissions;


namespace rentaLix.Droid
{
    public class PhoneCallAndroid : IPhoneCall
    {
        [Obsolete]
        public async void MakeQuickCall(string PhoneNumber)
        {
            try
            {
                var status = await CommanHelper.CheckAndRequestPermissionAsync(new Permissions.Phone());
                if (status != Xamarin.Essentials.PermissionStatus.Granted)
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AlertPop_Up(rentaLix.AppResource.AppResources.Location, rentaLix.AppResource.AppResources.PleaseAllowPhonePermission));
                }
                else
                {
                    // ActionCall dials at once without the dialer's confirmation screen, which is
                    // why the phone permission is checked first.
                    var callIntent = new Intent(Intent.ActionCall);
                    callIntent.SetData(Android.Net.Uri.Parse("tel:" + PhoneNumber));
                    Forms.Context.StartActivity(callIntent);
                }
            }
            catch (Exception ex)
            {
                new Android.App.AlertDialog.Builder(Forms.Context)
                .SetPositiveButton("OK", (sender, args) =>
                {

                })
                    .SetMessage(ex.ToString())
                    .SetTitle("Android Exception")
                    .Show();
            }
        }
    }
}
