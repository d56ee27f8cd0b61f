/*
 * Pairs an integer id with an icon string and a display name.
 */
namespace rentaLix.Model
{
    public class HelpModel
    {
        public int Id { get; set; }

        public string Icon { get; set; }

        public string Name { get; set; }
    }
}
