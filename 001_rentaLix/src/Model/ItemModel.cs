/*
 * Describes a selectable list entry with text, value, group and disabled flag.
 */
using Prism.Mvvm;

namespace rentaLix.Model
{
    public class ItemModel : BindableBase
    {
        public bool Disabled { get; set; }
        public object Group { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Only Selected goes through Prism's SetProperty, so it alone raises PropertyChanged, and
        /// it does so only when the value actually changes.
        /// </summary>
        private bool _Selected;
        public bool Selected
        {
            get => _Selected;
            set
            {
                SetProperty(ref _Selected, value);
            }
        }
    }
}
