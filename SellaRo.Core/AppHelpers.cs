/*
 * Connects native lifecycle, push notification and connectivity events to the hosted web page.
 * Each method builds a JavaScript snippet, and RunJS publishes it as an EvaluateJSMessage through
 * the MvvmCross messenger. All state is read from and written to Settings.AppState, so
 * Settings.Configure must have run first. OnPageLoaded seeds the window globals. OnResume reloads
 * stored state, replays a notification that opened the app and subscribes to reachability changes,
 * and OnPause undoes the subscription. A notification that arrives before login is parked in
 * NotificationOnStart, and OnResume or OnLoggedIn replay it later.
 */
using System;
using Cirrious.MvvmCross.Plugins.Messenger;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SellaRo.Core
{
    public static class AppHelpers
    {
        public static void OnWebViewLoaded()
        {
            // The page sees IS_DEVICE as true only while the GCM check has not failed, and as
            // undefined otherwise.
            if (!Settings.AppState.IsGcmCheckFailed)
            {
                RunJS("window.IS_DEVICE = true;");
            }
            else
            {
                RunJS("window.IS_DEVICE = undefined;");
            }

            // The comparison gives a C# bool, and it is lower-cased so it becomes a JavaScript
            // literal: True becomes "true".
            RunJS(string.Format("window.IS_ONLINE = {0};", (Reachability.InternetConnectionStatus() != NetworkStatus.NotReachable).ToString().ToLower()));
            RunJS(string.Format("window.SERVERS_URL = '{0}';", Constants.ServersUrl));
            RunJS(string.Format("window.HELP_URL = '{0}';", Constants.HelpUrl));
            // Paths are rebuilt and entries with missing files are dropped before the cache is
            // serialized, so the page gets only usable file paths.
            ImageCache.RecalculatePaths();
            var serializedImageCache = JsonConvert.SerializeObject(Settings.AppState.ImageCache);
            // The dictionary serializes to a JSON object keyed by image URL, which is also a valid
            // JavaScript object literal.
            RunJS(string.Format("window.ImageCache = {0};", serializedImageCache));
            RunJS(string.Format("window.DEVICE_TYPE = \"{0}\"", Settings.AppState.PushNotificationDeviceType));
            RunJS(string.Format("window.DEVICE_ID = \"{0}\"", Settings.AppState.DeviceId));
            // The token is quoted only when it is non-empty. A null or empty token becomes
            // undefined rather than an empty string.
            RunJS(string.Format("window.DEVICE_TOKEN = {0}", !string.IsNullOrEmpty(Settings.AppState.PushNotificationToken) ? "\"" + Settings.AppState.PushNotificationToken + "\""  : "undefined"));
        }

        public static void NotificationTokenRegistrationSuccess()
        {
            // registerDevice() is called only after login. Before login the token is only stored
            // on window.
            if (Settings.AppState.IsLoggedIn)
                RunJS(string.Format("window.DEVICE_TOKEN = \"{0}\";registerDevice();", Settings.AppState.PushNotificationToken));
            else
                RunJS(string.Format("window.DEVICE_TOKEN = \"{0}\";", Settings.AppState.PushNotificationToken));
        }

        public static void NotificationTokenRegistrationFailed(string error)
        {
        }

        public static void NotificationReceived(string json)
        {
            // When logged in, the message opens at once without redirecting. When not logged in,
            // only the first payload is kept, and later ones are ignored while one is pending.
            if (Settings.AppState.IsLoggedIn)
                OpenPushGameMessage(json, false);
            else if (Settings.AppState.NotificationOnStart == null)
                Settings.AppState.NotificationOnStart = json;
        }

        public static void OnReachabilityChanged(object sender, EventArgs e)
        {
            RunJS(string.Format("connectionStatusChanged({0});", (Reachability.InternetConnectionStatus() != NetworkStatus.NotReachable).ToString().ToLower()));
        }

        public static void OnResume()
        {
            // Load overwrites the backing fields from storage, so the flags below must be set
            // after it. Setting IsInForeground to true also publishes onAppResume().
            Settings.AppState.Load();
            Settings.AppState.QueueIsBusy = false;
            Settings.AppState.IsInForeground = true;
            // The pending notification and its flag are cleared after replay so a later resume
            // does not open it again.
            if (Settings.AppState.IsLoggedIn && Settings.AppState.IsAppOpenedByNotificationClick)
            {
                OpenPushGameMessage(Settings.AppState.NotificationOnStart, true);
                Settings.AppState.NotificationOnStart = null;
                Settings.AppState.IsAppOpenedByNotificationClick = false;
            }

            // Each OnResume adds one subscription, and OnPause removes one, so calls must stay
            // paired. The direct call right after sends the current status without waiting for a
            // change.
            Reachability.ReachabilityChanged += OnReachabilityChanged;
            OnReachabilityChanged(new object(), null);
        }

        public static void OnPause()
        {
            Settings.AppState.IsInForeground = false;
            Reachability.ReachabilityChanged -= OnReachabilityChanged;
        }

        public static void OnPageLoaded()
        {
            Settings.AppState.IsPageLoaded = true;
            OnWebViewLoaded();
        }

        public static void OnLoggedIn()
        {
            Settings.AppState.IsLoggedIn = true;
            if (Settings.AppState.IsAppOpenedByNotificationClick)
            {
                // The flag is true inside this branch, so the message opens with redirect to game
                // messages.
                OpenPushGameMessage(Settings.AppState.NotificationOnStart, Settings.AppState.IsAppOpenedByNotificationClick);
                Settings.AppState.NotificationOnStart = null;
            }
        }

        public static void OpenPushGameMessage(string json, bool isRedirectToGameMessages)
        {
            // A null or empty payload does nothing.
            if (string.IsNullOrEmpty(json))
                return;

            string payload;
            try
            {
                // The JSON is re-serialized in compact form, so only well-formed JSON is embedded
                // as a script argument. For example, '{ "a" : 1 }' becomes '{"a":1}'. Malformed
                // input is dropped silently.
                payload = JToken.Parse(json).ToString(Formatting.None);
            }
            catch (JsonReaderException)
            {
                return;
            }

            // The script goes out from a background task after a one-second wait, so this method
            // returns before the page is called.
            Task.Factory.StartNew(() =>
            {
                Task.Delay(1000).Wait();
                RunJS(string.Format("openPushGameMessage({0}, {1})", payload, isRedirectToGameMessages.ToString().ToLower()));
            });
        }

        private static void RunJS(string javascript)
        {
            // The messenger is resolved from the IoC container on every call.
            Mvx.Resolve<IMvxMessenger>().Publish<EvaluateJSMessage>(new EvaluateJSMessage(new object(), javascript));
        }

        /// <summary>
        /// The keyboard and layout hooks each forward one event by calling a page function with no
        /// arguments.
        /// </summary>
        public static void OnKeyboardHidden()
        {
            RunJS("keyboardHidden();");
        }

        public static void OnKeyboardShown()
        {
            RunJS("keyboardShown();");
        }

        public static void OnLayoutChanged()
        {
            RunJS("layoutChanged();");
        }
    }
}
