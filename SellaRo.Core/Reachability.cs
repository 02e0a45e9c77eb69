/*
 * Holds the last network status reported through OnChange. Each report raises ReachabilityChanged
 * with a null sender, even when the status is unchanged. Until the first report, the status is the
 * enum's default value.
 */
using System;

namespace SellaRo.Core
{
    public class ReachabilityException : Exception
    {
        public ReachabilityException()
        {
        }

        public ReachabilityException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }

    public static class Reachability
    {
        private static NetworkStatus _status;

        public static event EventHandler ReachabilityChanged;
        public static NetworkStatus InternetConnectionStatus()
        {
            return _status;
        }

        public static void OnChange(NetworkStatus status)
        {
            _status = status;

            if (ReachabilityChanged != null)
                ReachabilityChanged(null, EventArgs.Empty);
        }
    }
}
