using rentaLix.ViewModels;
using Xamarin.Forms;

namespace rentaLix.Views
{
    /// <summary>
    /// The menu page; navigation sets its Detail.
    /// </summary>
    public partial class DashBoardPage : FlyoutPage
    {
        public DashBoardPage()
        {
            InitializeComponent();
            // The message count is fetched each time the menu is shown.
            IsPresentedChanged += (s, e) =>
            {
                if (IsPresented)
                    (BindingContext as DashBoardPageViewModel)?.GetList();
            };
        }
    }
}
