/*
 * Page code-behind that limits a date picker to today or later, hands each picked date to its view
 * model as formatted text, and focuses the picker when a tap gesture fires.
 */
using System;
using rentaLix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace rentaLix.Views
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddNewMessage : ContentPage
	{
		public AddNewMessageViewModel ViewModels { get; private set; }

		public AddNewMessage()
		{
			InitializeComponent();
			_date.MinimumDate = DateTime.Today;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The view model is read from the binding context at each appearance; the cast yields
			// null if the context is another type.
			ViewModels = BindingContext as AddNewMessageViewModel;
		}

		private void _date_DateSelected(object sender, DateChangedEventArgs e)
		{
			// Stores day, full month name and year as text, not a DateTime.
			ViewModels.SelectedDate = e.NewDate.ToString("dd MMMM yyyy");
		}

		private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() => _date.Focus());
		}
	}
}
