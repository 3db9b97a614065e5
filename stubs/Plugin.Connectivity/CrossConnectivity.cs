// Stand-in for the Xam.Plugin.Connectivity package (not served here): only what FentaRel calls.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        /// <summary>
        /// True while a network interface other than loopback is up.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces().Any(vInterface =>
                    vInterface.OperationalStatus == OperationalStatus.Up &&
                    vInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            }
        }
    }
}
