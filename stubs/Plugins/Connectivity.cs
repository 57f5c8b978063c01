// Stand-in for Plugin.Connectivity: IsConnected checks this machine's network interfaces. Loopback counts, since
// the web service may run on 127.0.0.1 (Linux reports an up loopback as "Unknown", so only "Down" excludes it).
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        public bool IsConnected =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up ||
                (n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down));
    }
}
