using Android.Content;
using Android.Net;
using SellaRo.Core;

namespace SellaRo.Droid
{
    /// <summary>
    /// Starts the platform side of the shared logic: the connection at start and each change that
    /// the device broadcasts reach Reachability.
    /// </summary>
    public static class ApplicationHelper
    {
        public static void Init(Context context)
        {
            context.ApplicationContext.RegisterReceiver(new ConnectivityReceiver(), new IntentFilter(ConnectivityManager.ConnectivityAction));
        }

        private class ConnectivityReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                var network = ((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                if (network == null || !network.IsConnected)
                    Reachability.OnChange(NetworkStatus.NotReachable);
                else if (network.Type == ConnectivityType.Wifi)
                    Reachability.OnChange(NetworkStatus.ReachableViaWiFiNetwork);
                else
                    Reachability.OnChange(NetworkStatus.ReachableViaCarrierDataNetwork);
            }
        }
    }
}
