// The stand-in phone (stubs/Device): starts the rentaLix app as Android would, prints its screen as
// text, then reads commands from standard input (a terminal or a piped script), one a line, printing
// the screen after each, until "quit" or the end of the input.
// Settings: RENTALIX_PHONE_DATA (the phone's data folder); RENTALIX_SERVER is read by the app.
using StandInPhone;

var phone = new Phone(Environment.GetEnvironmentVariable("RENTALIX_PHONE_DATA")
    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rentalix-phone"));
phone.Start();
Console.Write(phone.Screen());
while (true)
{
    if (!Console.IsInputRedirected)
        Console.Write("> ");
    string line = Console.ReadLine();
    if (line == null || line.Trim() == "quit")
        break;
    if (Console.IsInputRedirected)
        Console.WriteLine("> " + line);
    Console.Write(phone.Run(line));
}
