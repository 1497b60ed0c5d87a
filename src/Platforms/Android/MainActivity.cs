/*
 * The app's launcher activity on Android, which handles screen size, orientation, UI mode and
 * density changes itself rather than being recreated. It also turns each push message into a
 * notification under one channel, each with its own id.
 */
using Android.App;
using Android.Content.PM;
using AndroidX.Core.App;

namespace EmployeeRota
{
    [Activity(Theme = "@style/Maui.MainTheme.NoActionBar", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
        const string ChannelId = "EmployeeRota";
        /// <summary>
        /// Shared by all instances and raised before each use, so the first id is 1 and every
        /// notification gets a new id rather than replacing the last one.
        /// </summary>
        static int m_nNotification = 0;

        // Called by PushDelegate for each push message: posts it as a plain notification.
        public void GenerateNotification(string title, string message)
        {
            NotificationManager manager = (NotificationManager)GetSystemService(NotificationService);
            // Channels exist only from Android 8.0 (API 26). Posting there without a channel shows
            // nothing.
            if (OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                manager.CreateNotificationChannel(new NotificationChannel(ChannelId, "Messages", NotificationImportance.Default));
            }
            Notification notification = new NotificationCompat.Builder(this, ChannelId)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
                .SetAutoCancel(true)
                .Build();
            manager.Notify(++m_nNotification, notification);
        }
    }
}
