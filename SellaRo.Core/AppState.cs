/*
 * Keeps the app's session state in memory and mirrors most of it into the Acr.Settings store under
 * PARAMS keys. Most setters write their backing field and then persist the value. Nullable values
 * remove their key when set to null. Load does the reverse: it fills the backing fields directly,
 * so reloading does not write back, except for ImageCache. The PushNotificationToken and
 * IsInForeground setters also send JavaScript to the page through EvaluateJSMessage. QueueIsBusy
 * and IsGcmCheckFailed live only in memory and are never stored.
 */
using System.Collections.Generic;
using System.Net;
using Acr.Settings;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace SellaRo.Core
{
    public class AppState
    {
        /// <summary>
        /// The settings store is resolved once here and used by every setter. Load resolves its own
        /// instance separately.
        /// </summary>
        private ISettings _settingsService;

        public AppState()
        {
            _settingsService = Mvx.Resolve<ISettings>();
            // ImageCache starts as an empty dictionary, not null, so cache code can index it
            // before Load runs.
            _imageCache = new Dictionary<string, LocalImage>();
        }

        #region Properties

        private string _deviceId;
        public string DeviceId
        {
            get { return _deviceId; }
            set
            {
                _deviceId = value;
                _settingsService.Set<string>(PARAMS.DeviceId, DeviceId);
            }
        }

        private CookieCollection _authCookies;
        public CookieCollection AuthCookies
        {
            get
            {
                return _authCookies;
            }
            set
            {
                _authCookies = value;
                // The setter snapshots the collection into storage right away. Cookies added to
                // the collection later are not stored until the property is assigned again.
                SaveCookies();
            }
        }

        private bool _isLoggedIn;
        public bool IsLoggedIn
        {
            get
            {
                return _isLoggedIn;
            }
            set
            {
                _isLoggedIn = value;
                // The value is stored as the string "True" or "False", which Load turns back into
                // a bool with bool.TryParse.
                _settingsService.Set<string>(PARAMS.IsLoggedIn, IsLoggedIn.ToString());
            }
        }

        private string _userName;
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                _settingsService.Set<string>(PARAMS.UserName, UserName);
            }
        }

        private string _subdomain;
        public string Subdomain
        {
            get
            {
                return _subdomain;
            }
            set
            {
                _subdomain = value;
                _settingsService.Set<string>(PARAMS.Subdomain, Subdomain);
            }
        }

        /// <summary>
        /// Not persisted. OnResume resets it to false, and the page sets it through setQueueStatus.
        /// </summary>
        public bool QueueIsBusy { get; set; }

        /// <summary>
        /// Read-only. It changes only when a non-null token is assigned, so it keeps the last real
        /// token after PushNotificationToken is cleared.
        /// </summary>
        private string _lastValidPushNotificationToken;
        public string LastValidPushNotificationToken
        {
            get
            {
                return _lastValidPushNotificationToken;
            }
        }

        private string _pushNotificationToken;
        public string PushNotificationToken
        {
            get
            {
                return _pushNotificationToken;
            }
            set
            {
                _pushNotificationToken = value;
                if (value != null)
                {
                    _settingsService.Set<string>(PARAMS.NotificationToken, PushNotificationToken);
                    _lastValidPushNotificationToken = value;
                    _settingsService.Set<string>(PARAMS.LastValidNotificationToken, LastValidPushNotificationToken);
                }
                else
                {
                    // Clearing the token removes only NotificationToken.
                    // LastValidNotificationToken stays stored.
                    _settingsService.Remove(PARAMS.NotificationToken);
                }
                var messenger = Mvx.Resolve<IMvxMessenger>();
                // The script is published even for null. string.Format renders a null argument as
                // empty text, so the page then gets DEVICE_TOKEN = "".
                messenger.Publish<EvaluateJSMessage>(new EvaluateJSMessage(new object(), string.Format("window.DEVICE_TOKEN = \"{0}\"", PushNotificationToken)));
            }
        }

        private bool _lockToPortraitMode;
        public bool LockToPortraitMode
        {
            get
            {
                return _lockToPortraitMode;
            }
            set
            {
                _lockToPortraitMode = value;
                _settingsService.Set<bool>(PARAMS.LockToPortraitMode, LockToPortraitMode);
            }
        }

        /// <summary>
        /// Memory only: Load does not read it, and no setter stores it.
        /// </summary>
        public bool IsGcmCheckFailed { get; set; }

        private string _pushNotificationDeviceType;
        public string PushNotificationDeviceType
        {
            get
            {
                return _pushNotificationDeviceType;
            }
            set
            {
                _pushNotificationDeviceType = value;
                if (value != null)
                    _settingsService.Set<string>(PARAMS.DeviceType, PushNotificationDeviceType);
                else
                    _settingsService.Remove(PARAMS.DeviceType);
            }
        }

        private bool _isPageLoaded = false;
        public bool IsPageLoaded
        {
            get
            {
                return _isPageLoaded;
            }
            set
            {
                _isPageLoaded = value;
                _settingsService.Set<bool>(PARAMS.IsPageLoaded, IsPageLoaded);
            }
        }

        private string _notificationOnStart;
        public string NotificationOnStart
        {
            get
            {
                return _notificationOnStart;
            }
            set
            {
                _notificationOnStart = value;
                if (value != null)
                    _settingsService.Set<string>(PARAMS.NotificationOnStart, NotificationOnStart);
                else
                    _settingsService.Remove(PARAMS.NotificationOnStart);
            }
        }

        /// <summary>
        /// Defaults to true in a new instance, but Load sets it to false when no stored value
        /// parses.
        /// </summary>
        private bool _isInForeground = true;
        public bool IsInForeground
        {
            get
            {
                return _isInForeground;
            }
            set
            {
                _isInForeground = value;
                _settingsService.Set<bool>(PARAMS.IsInForeground, _isInForeground);
                // The page is notified on every assignment, even when the value does not change:
                // true sends onAppResume() and false sends onAppPause().
                if (_isInForeground)
                {
                    Mvx.Resolve<IMvxMessenger>().Publish<EvaluateJSMessage>(new EvaluateJSMessage(this, "onAppResume();"));
                }
                else
                {
                    Mvx.Resolve<IMvxMessenger>().Publish<EvaluateJSMessage>(new EvaluateJSMessage(this, "onAppPause();"));
                }
            }
        }

        private bool _isAppOpenedByNotificationClick;
        public bool IsAppOpenedByNotificationClick
        {
            get
            {
                return _isAppOpenedByNotificationClick;
            }
            set
            {
                _isAppOpenedByNotificationClick = value;
                _settingsService.Set<bool>(PARAMS.IsAppOpenedByNotificationClick, IsAppOpenedByNotificationClick);
            }
        }
        private IDictionary<string, LocalImage> _imageCache;
        public IDictionary<string, LocalImage> ImageCache
        {
            get
            {
                return _imageCache;
            }
            set
            {
                _imageCache = value;
                // Assigning through this setter persists the dictionary. In-place edits to the
                // dictionary need SaveImageCache instead.
                if (value != null) _settingsService.Set<IDictionary<string, LocalImage>> (PARAMS.ImageCache, ImageCache);
                else _settingsService.Remove(PARAMS.ImageCache);
            }
        }

        #endregion

        /// <summary>
        /// The cookies are stored as a List&lt;Cookie&gt;. Null entries are skipped, and a null
        /// collection removes the stored key.
        /// </summary>
        private void SaveCookies()
        {
            if (AuthCookies != null)
            {
                var cookies = new List<Cookie>();
                
                // CookieCollection's enumerator yields object, so each item is cast back to
                // Cookie.
                foreach (var cookie in AuthCookies)
                {
                    if (cookie == null)
                        continue;

                    cookies.Add((Cookie)cookie);
                }
                _settingsService.Set<List<Cookie>>(PARAMS.AuthCookies, cookies);
            }
            else
            {
                _settingsService.Remove(PARAMS.AuthCookies);
            }
        }

        /// <summary>
        /// Persists the current dictionary after callers have changed it in place, because that
        /// does not run the ImageCache setter.
        /// </summary>
        public void SaveImageCache()
        {
            if (ImageCache != null) _settingsService.Set<IDictionary<string, LocalImage>>(PARAMS.ImageCache, ImageCache);
            else _settingsService.Remove(PARAMS.ImageCache);
        }

        /// <summary>
        /// Reloads stored values into the backing fields, mostly without writing back. ImageCache
        /// goes through its setter, so it is saved again.
        /// </summary>
        public void Load()
        {
            // The store is resolved again here instead of using _settingsService.
            var settingsService = Mvx.Resolve<ISettings>();

            _userName = settingsService.Get<string>(PARAMS.UserName, null);
            _subdomain = settingsService.Get<string>(PARAMS.Subdomain, null);

            // A missing entry gives null, which is replaced with an empty dictionary. Both
            // assignments go through the setter and are saved.
            ImageCache = settingsService.Get<IDictionary<string, LocalImage>>(PARAMS.ImageCache, null);
            if (ImageCache == null)
                ImageCache = new Dictionary<string, LocalImage>();

            _deviceId = settingsService.Get<string>(PARAMS.DeviceId, null);
            _pushNotificationToken = settingsService.Get<string>(PARAMS.NotificationToken, null);
            _lastValidPushNotificationToken = settingsService.Get<string>(PARAMS.LastValidNotificationToken, null);
            _pushNotificationDeviceType = settingsService.Get<string>(PARAMS.DeviceType, null);
            _notificationOnStart = settingsService.Get<string>(PARAMS.NotificationOnStart, null);
            var lockToPortraitMode = settingsService.Get<string>(PARAMS.LockToPortraitMode, null);
            // A missing or unparseable value falls back to false. For example, "True" parses to
            // true, while "yes" or null gives false. The other flags below use the same pattern.
            if (lockToPortraitMode == null || !bool.TryParse(lockToPortraitMode, out _lockToPortraitMode))
            {
                _lockToPortraitMode = false;
            }
            var isInForeground = settingsService.Get<string>(PARAMS.IsInForeground, null);
            if (isInForeground == null || !bool.TryParse(isInForeground, out _isInForeground))
            {
                _isInForeground = false;
            }
            var isPageLoaded = settingsService.Get<string>(PARAMS.IsPageLoaded, null);
            if (isPageLoaded == null || !bool.TryParse(isPageLoaded, out _isPageLoaded))
            {
                _isPageLoaded = false;
            }
            var isLoggedIn = settingsService.Get<string>(PARAMS.IsLoggedIn, null);
            if (isLoggedIn == null || !bool.TryParse(isLoggedIn, out _isLoggedIn))
            {
                _isLoggedIn = false;
            }
            var isAppOpenedByNotificationClick = settingsService.Get<string>(PARAMS.IsAppOpenedByNotificationClick, null);
            if (isAppOpenedByNotificationClick == null || !bool.TryParse(isAppOpenedByNotificationClick, out _isAppOpenedByNotificationClick))
            {
                _isAppOpenedByNotificationClick = false;
            }
            // Cookies are replaced only when some are stored. If none are stored, _authCookies
            // keeps its current value.
            var cookies = settingsService.Get<List<Cookie>>(PARAMS.AuthCookies, null);
            if (cookies != null)
            {
                // The new collection is set on the backing field, so SaveCookies does not run. The
                // Add calls then fill it through the getter.
                _authCookies = new CookieCollection();
                foreach (var item in cookies)
                {
                    AuthCookies.Add(item);
                }
            }
        }
    }
}
