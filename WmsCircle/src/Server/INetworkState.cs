/*
 * Reports whether Wi-Fi, Ethernet or any network connection is up.
 */
namespace WmsCircle.Server
{
    public interface INetworkState
    {
        bool IsWiFiConnected();
        bool IsEthernetConnected();
        bool IsNetworkConnected();
    }
}
