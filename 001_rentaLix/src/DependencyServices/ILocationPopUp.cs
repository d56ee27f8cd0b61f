using System.Threading.Tasks;

namespace rentaLix.DependencyServices
{
    /// <summary>
    /// Interface to be implemented dependencyService
    /// </summary>
    public interface ILocationPopUp
    {
        /// <summary>
        /// Platform implementation shows the prompt to turn on location services.
        /// </summary>
        Task LocationPopup();
    }
}
