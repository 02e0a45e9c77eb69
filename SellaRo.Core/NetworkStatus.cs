/*
 * Three reachability states: not reachable, reachable via carrier data, or reachable via WiFi.
 */
namespace SellaRo.Core
{
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork
    }
}
