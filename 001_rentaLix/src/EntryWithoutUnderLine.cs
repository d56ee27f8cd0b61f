/*
 * Subclasses the Xamarin.Forms Entry without adding behavior; its constructor does nothing.
 */
using Xamarin.Forms;

namespace rentaLix
{
    public class EntryWithoutUnderLine : Entry
    {
        public EntryWithoutUnderLine()
        {
        }
    }
}
