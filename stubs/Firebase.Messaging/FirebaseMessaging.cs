// Stand-in for Firebase Messaging, the push service: it hands out a token and keeps and prints the
// topics that the app subscribes to, so that the app's own subscription code runs here.
namespace Firebase.Messaging;

public class FirebaseMessaging
{
    public static FirebaseMessaging Instance { get; } = new();

    public List<string> Topics { get; } = new();

    public string Token { get; private set; }

    public Task<string> GetToken()
    {
        Token ??= Guid.NewGuid().ToString("N");
        return Task.FromResult(Token);
    }

    public Task SubscribeToTopic(string topic)
    {
        lock (Topics)
        {
            if (!Topics.Contains(topic)) Topics.Add(topic);
        }
        Console.WriteLine("Firebase: subscribed to " + topic);
        return Task.CompletedTask;
    }
}
