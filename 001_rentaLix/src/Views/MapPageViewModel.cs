/*
 * Holds the coordinates that MapPage reads when it appears, filled by Initialize from the "lat"
 * and "lang" navigation parameters.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using rentaLix.Helpers;
using rentaLix.ViewModels;

namespace rentaLix.Views
{
    public class MapPageViewModel : ViewModelBase
    {
        public MapPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

        public double Lat { get; set; }
        public double Lang { get; set; }

        public override void Initialize(INavigationParameters parameters)
        {
            // With no parameters, both coordinates keep their default of 0, and the map centres on
            // latitude 0, longitude 0.
            if (parameters.Count != 0)
            {
                this.Lat = Convert.ToDouble(parameters["lat"]);
                this.Lang = Convert.ToDouble(parameters["lang"]);
            }
        }
    }
}
