// Each test drives the app exactly as the stand-in phone does (stubs/Device: typed fields and taps on
// the screen) against the stand-in backend started in-process, with its own phone data folder and a
// fresh server state. The app's ImageUrl is read once a run, so every test's server listens on the
// same free loopback port.
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using StandInPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace rentaLix.Tests
{
    public abstract class AppTest : IDisposable
    {
        static readonly int port = FreePort();
        readonly string data = Directory.CreateTempSubdirectory("rentalix-phone").FullName;
        protected readonly WebApplication Server;
        protected Phone Phone { get; private set; }

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("RENTALIX_SERVER", $"http://127.0.0.1:{port}/");
            Server = StandInServer.Start(port);
            Phone = new Phone(data);
        }

        protected RentalixServer.State State => StandInServer.StateOf(Server);

        // Starts the app as the phone does and returns the first screen.
        protected string Start()
        {
            Phone.Start();
            return Phone.Screen();
        }

        // Closes the app and starts it again on the same phone (its data folder kept).
        protected string Restart()
        {
            Phone = new Phone(data);
            return Start();
        }

        // Runs the commands in order and returns the screen after the last one.
        protected string Run(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
                screen = Phone.Run(command);
            return screen;
        }

        // Starts the app and logs in through the login screen.
        protected string Login(string user, string password)
        {
            Start();
            return Run("type Username " + user, "type Password " + password, "tap Login");
        }

        public void Dispose()
        {
            // The phone's UI thread is gone with the test: the server stops without its context.
            SynchronizationContext.SetSynchronizationContext(null);
            Server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(data, true);
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }
    }
}
