/*
 * Holds no state or behaviour; its only member is an empty constructor.
 */
namespace rentaLix.ViewModels
{
    public class NavigationPageViewModel
    {
        public NavigationPageViewModel()
        {

        }

       
    }
}
