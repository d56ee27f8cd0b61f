/*
 * Builds the registration form in code as a scrolling vertical stack of entries, red error labels
 * and Save/Cancel buttons. Each control is bound by property-name string to the page's
 * BindingContext, so the paths must match that object's property names exactly. CountryEntry and
 * birthdate are stored in page members rather than locals, so they stay reachable after
 * BuildLayout returns.
 */
using rentaLix.AppResource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{
    public partial class CompleteRegistration : ContentPage
    {
        private void BuildLayout()
        {
            var fullNameEntry = new EntryWithoutUnderLine { Placeholder = AppResources.FullName };
            fullNameEntry.SetBinding(Entry.TextProperty, "FullName");
            // Each error label takes two paths: one supplies the message and a separate flag (here
            // "IsFullName") decides whether it shows.
            var fullNameError = CreateErrorLabel("FullNameMessage", "IsFullName");

            var emailEntry = new EntryWithoutUnderLine { Keyboard = Keyboard.Email, Placeholder = AppResources.Email };
            emailEntry.SetBinding(Entry.TextProperty, "Email");
            var emailError = CreateErrorLabel("EmailMessage", "IsEmailErrorVisible");

            var mobileEntry = new EntryWithoutUnderLine { Keyboard = Keyboard.Telephone, Placeholder = AppResources.MobileNo };
            mobileEntry.SetBinding(Entry.TextProperty, "Mobile");
            // The mobile entry sits in its own StackLayout so that the "IsPhone" binding can hide
            // the whole row at once.
            var mobileRow = new StackLayout { Children = { mobileEntry } };
            mobileRow.SetBinding(VisualElement.IsVisibleProperty, "IsPhone");

            // The address field has no paired error label, unlike the fields around it.
            var addressEntry = new EntryWithoutUnderLine { Placeholder = AppResources.Address1 };
            addressEntry.SetBinding(Entry.TextProperty, "Address");

            var postalCodeEntry = new EntryWithoutUnderLine { Placeholder = AppResources.PostCode };
            postalCodeEntry.SetBinding(Entry.TextProperty, "PostalCode");
            var postalCodeError = CreateErrorLabel("PostalCodeMessage", "IsPostalCodeErrorVisible");

            // Two recognizers are bound to CountryCommand, one on the row and one on the entry, so
            // a tap on either one runs the command.
            var countryRowTap = new TapGestureRecognizer();
            countryRowTap.SetBinding(TapGestureRecognizer.CommandProperty, "CountryCommand");
            CountryEntry = new EntryWithoutUnderLine { Placeholder = AppResources.Country };
            CountryEntry.SetBinding(Entry.TextProperty, "Country");
            var countryEntryTap = new TapGestureRecognizer();
            countryEntryTap.SetBinding(TapGestureRecognizer.CommandProperty, "CountryCommand");
            CountryEntry.GestureRecognizers.Add(countryEntryTap);
            var countryRow = new StackLayout { Children = { CountryEntry } };
            countryRow.GestureRecognizers.Add(countryRowTap);
            var countryError = CreateErrorLabel("CountryMessage", "IsCountry");

            birthdate = new EntryWithoutUnderLine { Placeholder = AppResources.DOB };
            birthdate.SetBinding(Entry.TextProperty, "DOB");
            var birthdateError = CreateErrorLabel("DOBMessage", "IsDOB");

            var saveButton = new Button { Text = AppResources.Save };
            saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
            var cancelButton = new Button { Text = AppResources.Cancel };
            cancelButton.SetBinding(Button.CommandProperty, "CancelCommand");

            // The order of Children is the on-screen order from top to bottom, with each error
            // label placed directly under its field.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        fullNameEntry,
                        fullNameError,
                        emailEntry,
                        emailError,
                        mobileRow,
                        addressEntry,
                        postalCodeEntry,
                        postalCodeError,
                        countryRow,
                        countryError,
                        birthdate,
                        birthdateError,
                        saveButton,
                        cancelButton
                    }
                }
            };
        }

        /// <summary>
        /// Static because it uses no page state. For example, ("EmailMessage",
        /// "IsEmailErrorVisible") shows the EmailMessage text only while IsEmailErrorVisible is
        /// true.
        /// </summary>
        private static Label CreateErrorLabel(string messagePath, string visiblePath)
        {
            var label = new Label { TextColor = Color.Red };
            label.SetBinding(Label.TextProperty, messagePath);
            label.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
            return label;
        }

        public enum Month
        {
            /// <summary>
            /// Starting at 1 makes later members count up to calendar numbers: Feb is 2 and Dec is
            /// 12, so (int)Month.Sep is 9.
            /// </summary>
            Jan = 1,
            Feb,
            Mar,
            Apr,
            May,
            Jun,
            Jul,
            Aug,
            Sep,
            Oct,
            Nov,
            Dec
        }
    }
}
