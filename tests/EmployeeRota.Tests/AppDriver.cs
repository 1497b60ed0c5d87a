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
