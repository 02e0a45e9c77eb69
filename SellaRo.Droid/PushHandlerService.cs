using Android.App;
using Android.Content;
using Gcm.Client;
using SellaRo.Core;

namespace SellaRo.Droid
{
    /// <summary>
    /// The receiver that the manifest names for the push service's broadcasts.
    /// </summary>
    public class GcmBroadcastReceiver : GcmBroadcastReceiverBase<PushHandlerService>
    {
    }

    /// <summary>
    /// Takes the registration token and the messages from the push service. A message reaches the
    /// page while MainActivity is in front; otherwise it becomes a notification that opens the app.
    /// </summary>
    public class PushHandlerService : GcmServiceBase
    {
        protected override void OnRegistered(Context context, string registrationId)
        {
            Settings.AppState.PushNotificationToken = registrationId;
            AppHelpers.NotificationTokenRegistrationSuccess();
        }

        protected override void OnError(Context context, string errorId)
        {
            AppHelpers.NotificationTokenRegistrationFailed(errorId);
        }

        protected override void OnMessage(Context context, Intent intent)
        {
            var json = intent.GetStringExtra("message");
            if (MainActivity.Active)
            {
                AppHelpers.NotificationReceived(json);
                return;
            }
            var open = new Intent(context, typeof(SplashScreen));
            open.PutExtra(PARAMS.NotificationContent, json);
            var notification = new Notification.Builder(context)
                .SetContentTitle("My Ixlenex")
                .SetContentText(json)
                .SetSmallIcon(Resource.Drawable.Icon)
                .SetContentIntent(PendingIntent.GetActivity(context, 0, open, PendingIntentFlags.UpdateCurrent))
                .Build();
            ((NotificationManager)context.GetSystemService(Context.NotificationService)).Notify(0, notification);
        }
    }
}
