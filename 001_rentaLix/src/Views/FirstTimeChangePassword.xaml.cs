/*
 * Xamarin.Forms page whose layout comes from its paired XAML.
 */
namespace rentaLix.Views {
    
    
    public partial class FirstTimeChangePassword : global::Xamarin.Forms.ContentPage {
        
        public FirstTimeChangePassword() {
            // Builds the XAML-declared controls; run before touching them.
            this.InitializeComponent();
        }
    }
}
