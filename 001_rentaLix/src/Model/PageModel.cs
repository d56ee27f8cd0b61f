/*
 * Describes a page entry with an icon, page name, title and message flag.
 */
namespace rentaLix.Model
{
    public class PageModel : BaseModel
    {
        public string Icon { get; set; }
        public string PageName { get; set; }
        public string Title { get; set; }

        public bool IsMessage { get; set; }
    }
}
