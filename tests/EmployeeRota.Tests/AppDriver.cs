using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EmployeeRota.Tests;

// Starts the app through PhoneHost's platform part with a fresh settings folder, and waits for
// what the screen shows.
public static class AppDriver
{
    public static Phone Start(params (string Key, string Value)[] settings)
    {
        string folder = Path.Combine(Path.GetTempPath(), "EmployeeRota.Tests", Guid.NewGuid().ToString("N"));
        return Phone.Start(folder, settings.ToDictionary(s => s.Key, s => s.Value));
    }

    // Starts GPSService in-process on a free loopback port and the app pointed at it.
    public static (Phone Phone, GPSService.Service Service, string Address) StartWithService(string version = "1020", string customer = "Acme Care Ltd", params (string Key, string Value)[] settings)
    {
        var web = GPSService.Program.Build(["--urls", "http://127.0.0.1:0", "--version", version, "--customer", customer]);
        web.StartAsync().GetAwaiter().GetResult();
        string address = new Uri(web.Urls.First()).Authority;
        var phone = Start([("IPAddress", address), .. settings]);
        return (phone, (GPSService.Service)web.Services.GetService(typeof(GPSService.Service)), address);
    }

    // From the Home page: opens login, types number and PIN and taps login.
    public static string Login(this Phone phone, string number, string pin, params string[] texts)
    {
        phone.Run("tap btnLogin");
        phone.Run("type tbName " + number);
        phone.Run("type tbPassword " + pin);
        return phone.RunUntil("tap btnLogin", texts);
    }

    // A day relative to today as the pages show dates.
    public static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd/MM/yyyy");

    // Runs command, then shows the screen until it holds every one of texts (or fails after a while).
    public static string RunUntil(this Phone phone, string command, params string[] texts)
    {
        string screen = phone.Run(command);
        DateTime end = DateTime.UtcNow.AddSeconds(30);
        while (!texts.All(screen.Contains) && DateTime.UtcNow < end)
        {
            Thread.Sleep(200);
            screen += phone.Show();
        }
        Assert.True(texts.All(screen.Contains), "expected " + string.Join(", ", texts) + " in:\n" + screen);
        return screen;
    }
}
