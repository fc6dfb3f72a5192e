// Stand-in for Microsoft.Phone.Net.NetworkInformation.NetworkInterface (the phone OS's network information,
// not available here): NetworkInterfaceType answers the type of this machine's first working network
// interface other than loopback, or Unknown when there is none.
namespace Microsoft.Phone.Net.NetworkInformation
{
    using global::System.Net.NetworkInformation;

    public static class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get
            {
                foreach (var networkInterface in global::System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.OperationalStatus == OperationalStatus.Up
                        && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        return networkInterface.NetworkInterfaceType;
                    }
                }

                return NetworkInterfaceType.Unknown;
            }
        }
    }
}
