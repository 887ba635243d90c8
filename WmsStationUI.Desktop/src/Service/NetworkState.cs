/*
 * Reports connectivity by checking whether any interface is Up and of Wi-Fi or Ethernet type; Up
 * means the link is active, not that any remote host answers.
 */
using System.Net.NetworkInformation;
using WmsCircle.Server;

namespace WmsStationUI.Desktop.Service;

public class NetworkState : INetworkState
{
    public bool IsWiFiConnected()
    {
        return NetworkInterface.GetAllNetworkInterfaces().Any(ni =>
            ni is not null &&
            ni.OperationalStatus == OperationalStatus.Up &&
            ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
    }

    public bool IsEthernetConnected()
    {
        return NetworkInterface.GetAllNetworkInterfaces().Any(ni =>
            ni is not null &&
            ni.OperationalStatus == OperationalStatus.Up &&
            ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet);
    }

    public bool IsNetworkConnected()
    {
        // Interfaces of other types, such as cellular or tunnel adapters, never count as connected
        // here.
        return IsWiFiConnected() || IsEthernetConnected();
    }
}
