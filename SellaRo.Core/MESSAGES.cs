/*
 * Fixed English strings for user prompts and errors, kept as public static fields so any layer can
 * read them.
 */
namespace SellaRo.Core
{
    public static class MESSAGES
    {
        public static string NoInternetConnection = "No Internet connection";
        public static string InvalidLoginOrPassword = "Invalid Login or Password";
        public static string SessionExpired = "Your session is expired";
        public static string PushNotificationTokenIsNull = "PushNotification token is null";
        public static string AreYouSureToLogoutQuestion = "Do you really want to log out?";
        public static string Yes = "Yes";
        public static string No = "No";
        public static string GcmError = "Gcm Error";
    }
}
