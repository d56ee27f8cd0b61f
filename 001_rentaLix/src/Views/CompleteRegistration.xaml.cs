/*
 * Checks a birth date as the user types it and reports the result through the view model's IsDOB
 * flag and DOBMessage text. The constructor builds the layout and attaches the TextChanged handler
 * to the birthdate entry. The handler turns eight typed digits into day, month and year, rewrites
 * them as day-month-year with the Month enum's text for the month, and checks that with
 * ValidateDate. A valid date is stored in DOB.
 */
using System;
using rentaLix.AppResource;
using rentaLix.ViewModels;
using Xamarin.Forms;

namespace rentaLix.Views
{
    public partial class CompleteRegistration : ContentPage
    {
        #region Properties
        CompleteRegistrationViewModel viewModel;
        EntryWithoutUnderLine birthdate, CountryEntry;

        #endregion
        #region Constructor
        public CompleteRegistration()
        {
            InitializeComponent();
            birthdate.TextChanged += birthdate_TextChanged;
        }

        /// <summary>
        /// There is no XAML: the layout is built in code by BuildLayout.
        /// </summary>
        void InitializeComponent() => BuildLayout();
        #endregion
        #region Methods
        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel = BindingContext as CompleteRegistrationViewModel;
        }


        private void birthdate_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The handler can run before OnAppearing has set the field, so it falls back to
                // BindingContext here.
                viewModel = viewModel ?? BindingContext as CompleteRegistrationViewModel;
                string text = birthdate.Text;
                if (!string.IsNullOrEmpty(text?.Trim()))
                {
                    // An 11-character valid date is skipped, so an already rewritten date such as
                    // "05-Mar-1990" passes through untouched.
                    if (text.Length == 11 && ValidateDate(text))
                    {
                        return;
                    }
                    // Any other text with a dash, such as a partly edited rewritten date, counts
                    // as incorrect.
                    if (text.Contains("-"))
                    {
                        viewModel.IsDOB = true;
                        viewModel.DOBMessage = "Date is incorrect.";
                        return;
                    }
                    // Only exactly eight characters are parsed, read as ddMMyyyy: "05031990" gives
                    // day "05", month "03" and year "1990".
                    if (text.Length == 8)
                    {
                        string day = text.Substring(0, 2);
                        string month = text.Substring(2, 2);
                        string year = text.Substring(4, 4);
                        // Convert.ToInt32 throws on non-digit text, and the catch below reports
                        // that as an incorrect date.
                        if (Convert.ToInt32(month) > 12)
                        {
                            viewModel.IsDOB = true;
                            viewModel.DOBMessage = "Date is incorrect.";
                            return;
                        }
                        else
                        {
                            viewModel.IsDOB = false;
                        }
                        // For "05031990" this joins "05", the Month text for 3 and "1990" with
                        // dashes; impossible days such as 31 in a 30-day month fail ValidateDate.
                        string date = day.ToString() + "-" + ((Month)(Convert.ToInt32(month))).ToString() + "-" + year.ToString();
                        bool dateresult = ValidateDate(date);
                        if (dateresult)
                        {
                            viewModel.DOB = date;
                            viewModel.IsDOB = false;
                        }
                        else
                        {
                            viewModel.IsDOB = true;
                            viewModel.DOBMessage = "Date is incorrect.";
                        }
                    }
                    else
                    {
                        viewModel.IsDOB = true;
                        viewModel.DOBMessage = "Date is incorrect.";
                    }
                }
                else
                {
                    // Empty or whitespace-only text shows the select-your-date prompt instead of
                    // the incorrect-date message.
                    viewModel.IsDOB = true;
                    viewModel.DOBMessage = AppResources.PleaseselectyourDOB;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                viewModel.IsDOB = true;
                viewModel.DOBMessage = "Date is incorrect.";
            }
        }

        /// <summary>
        /// Returns true only when Convert.ToDateTime parses the text under the current culture; the
        /// parsed value itself is not kept.
        /// </summary>
        bool ValidateDate(string date)
        {
            try
            {
                DateTime newdate = Convert.ToDateTime(date);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }
        #endregion
    }
}
