/*
 * Global holder of the AppState instance. Configure creates and loads it, then resets the token,
 * pending notification, page, foreground and login flags. Configure must run before the helpers
 * touch Settings.AppState.
 */
namespace SellaRo.Core
{
    public static class Settings
	{
        public static AppState AppState;

        /// <summary>
        /// These two static properties are separate from the same-named AppState properties and are
        /// not stored.
        /// </summary>
        public static bool IsAppOpenedByNotificationClick { get; set; }
        public static string NotificationOnStart { get; set; }

        public static void Configure()
        {
            Settings.AppState = new AppState();
            Settings.AppState.Load();
            Settings.AppState.PushNotificationToken = null;
            Settings.AppState.NotificationOnStart = null;
            AppState.IsPageLoaded = false;
            AppState.IsInForeground = false;
            Settings.AppState.IsLoggedIn = false;
        }
    }
}
