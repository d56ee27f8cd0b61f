/*
 * Describes one selectable option with display text, value, selection flag and selected value.
 */
namespace rentaLix.Model
{
    public class CSelectItem
    {
        public bool Selected { get; set; }
        public string SelectedValue { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
