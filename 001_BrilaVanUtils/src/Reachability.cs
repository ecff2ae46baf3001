/*
 * Declares NetworkStatus, with the states not reachable, reachable over carrier data and reachable
 * over Wi-Fi. Also declares a static Reachability class that holds NetworkReachability fields, a
 * ReachabilityChanged event and a HostName field that starts as null.
 */
using System;
using System.Net.Sockets;
using UIKit;
using SystemConfiguration;
using CoreFoundation;

namespace BrilaVan.Utils
{
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork
    }

    public static class Reachability
    {
        static NetworkReachability defaultRouteReachability;
        static NetworkReachability remoteHostReachability;
        static NetworkReachability adHocWiFiNetworkReachability;

        public static event EventHandler ReachabilityChanged;

        static void OnChange (NetworkReachabilityFlags flags)
        {
        }

        public static string HostName = null;
    }
}
