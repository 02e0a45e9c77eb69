/*
 * Key names for the settings store, held as mutable static strings. AppState reads and writes
 * values under these names, so renaming one stops earlier saved values from loading.
 */
namespace SellaRo.Core
{
    public static class PARAMS
    {
        public static string LocationId = "locationId";
        public static string Subdomain = "subdomain";
        public static string ImageCache = "ImageCache";
        public static string Format = "format";
        public static string Period = "period";
        public static string MessageViewType = "messageViewType";

        public static string PageNumber = "PageNumber";
        public static string PageSize = "PageSize";

        public static string NotificationToken = "NotificationToken";
        /// <summary>
        /// Kept apart from NotificationToken, so the last non-null token survives after
        /// NotificationToken is removed.
        /// </summary>
        public static string LastValidNotificationToken = "LastValidNotificationToken";
        public static string DeviceType = "DeviceType";

        public static string LockToPortraitMode = "LockToPortraitMode";

        public static string NotificationOnStart = "NotificationOnStart";
        public static string IsInForeground = "IsInForeground";
        public static string IsPageLoaded = "IsPageLoaded";
        public static string IsLoggedIn = "IsLoggedIn";

        public static string UserName = "UserName";
        public static string AuthCookies = "AuthCookies";
        public static string DeviceId = "DeviceId";
        public static string IsAppOpenedByNotificationClick = "IsAppOpenedByNotificationClick";
        public static string NotificationContent = "NotificationContent";

        /// <summary>
        /// Enum listing four format names.
        /// </summary>
        public enum FormatValues
        {
            json,
            xml,
            csv,
            jsv
        }
    }
}
