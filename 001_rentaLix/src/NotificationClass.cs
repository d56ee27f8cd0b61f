/*
 * Holds a static message flag and identifier that any code in the process can read or set.
 */
namespace rentaLix
{
    public static class NotificationClass
    {
        public static bool IsMessage { get; set; }

        public static string Id { get; set; }
    }
}
