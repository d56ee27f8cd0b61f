/*
 * Title-cases the name and address entries of an account-editing page whenever each loses focus,
 * via one shared helper.
 */
using System;
using Xamarin.Forms;

namespace rentaLix.Views
{
	public partial class EditAccount : ContentPage
	{
		public EditAccount()
		{
			InitializeComponent();
		}

		private void EntryWithoutUnderLine_Unfocused(object sender, FocusEventArgs e)
		{
			FName.Text = FirstLetterToUpper(FName.Text);
		}

		private void EntryWithoutUnderLine_Unfocused_1(object sender, FocusEventArgs e)
		{
			LName.Text = FirstLetterToUpper(LName.Text);
		}

		private void Address1_Unfocused(object sender, FocusEventArgs e)
		{
			Address1.Text = FirstLetterToUpper(Address1.Text);
		}

		private void Address2_Unfocused(object sender, FocusEventArgs e)
		{
			Address2.Text = FirstLetterToUpper(Address2.Text);
		}

		/// <summary>
		/// Null passes through; longer text is lowercased first so ToTitleCase doesn't skip
		/// all-caps words ("mAIN st" becomes "Main St"); one character is just uppercased.
		/// </summary>
		public string FirstLetterToUpper(string str)
		{
			if (str == null)
				return null;

			if (str.Length > 1)
				return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.ToLower());

			return str.ToUpper();
		}
	}
}
