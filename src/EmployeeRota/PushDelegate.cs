/*
 * Reacts to Shiny push events; only OnReceived acts, passing the push's title and message to the
 * current MainActivity to display.
 */
using Shiny.Push;
using Microsoft.Maui.ApplicationModel;

namespace EmployeeRota;
public class PushDelegate : IPushDelegate
{
    public async Task OnEntry(PushNotification notification) { }
    public async Task OnReceived(PushNotification notification)
    {
        MainActivity activity;
        // The cast requires the foreground activity to be a MainActivity; any other activity type
        // throws InvalidCastException.
        activity = (MainActivity)Platform.CurrentActivity;
        activity.GenerateNotification(notification.Notification.Title, notification.Notification.Message);
    }
    public async Task OnNewToken(string token) { }
    public async Task OnUnRegistered(string token) { }
}
