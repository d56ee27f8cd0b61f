// Stands in for the rentaLix backend (the REST API under Constants.BaseUrl and the pages under
// Constants.ImageUrl), which can't be had here. Start: `dotnet run --project stubs/Server [--port N | --urls URL]`
// (or env PORT); default http://127.0.0.1:5080/. Tests start it in-process with StandInServer.Start().
using RentalixServer;

public static class StandInServer
{
    public static void Main(string[] args)
    {
        string url = null, port = Environment.GetEnvironmentVariable("PORT");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = args[i + 1];
            if (args[i] == "--urls") url = args[i + 1];
        }
        url ??= "http://127.0.0.1:" + (string.IsNullOrEmpty(port) ? "5080" : port) + "/";
        var app = Build(url, null);
        app.Start();
        Console.WriteLine("rentaLix stand-in server listening on " + AddressOf(app));
        Console.WriteLine("Seed accounts (user / password): alice/alice1, bob/bob123, carol/carol1, dave/dave12, erin/erin12, agent/agent1");
        app.WaitForShutdown();
    }

    /// <summary>
    /// Starts the server in-process on 127.0.0.1 (port 0 = a free port) with a fresh state loaded from
    /// seedPath (default: seed.json beside the assembly). Address: AddressOf(app); state: StateOf(app);
    /// stop with app.StopAsync()/DisposeAsync().
    /// </summary>
    public static WebApplication Start(int port = 0, string seedPath = null)
    {
        var app = Build($"http://127.0.0.1:{port}/", seedPath);
        app.Start();
        return app;
    }

    /// <summary>The started server's address with a trailing slash, e.g. "http://127.0.0.1:5080/".</summary>
    public static string AddressOf(WebApplication app) => app.Urls.First().TrimEnd('/') + "/";

    /// <summary>The server's in-memory state (users, alerts, Outbox of e-mails sent ...).</summary>
    public static State StateOf(WebApplication app) => app.Services.GetRequiredService<State>();

    static WebApplication Build(string url, string seedPath)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var state = State.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        builder.Services.AddSingleton(state);
        var app = builder.Build();
        Api.Map(app, state);
        return app;
    }
}
