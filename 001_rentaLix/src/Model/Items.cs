/*
 * Holds an item label with a flag, a colour string and an icon string.
 */
namespace rentaLix.Model
{
   public class Items
    {
        public string Item { get; set; }
        public bool IsItem { get; set; }
        public string Color { get; set; }
        public string Icon { get; set; }
    }
}
