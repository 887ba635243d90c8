/*
 * Pairs a server version string with a client version string; the constructor sets both and both
 * stay writable.
 */
namespace WmsCircle.Common
{
    public class VersionItem
    {
        public VersionItem(string serverVersion, string clientVersion)
        {
            ServerVersion = serverVersion;
            ClientVersion = clientVersion;
        }
        
        public string ServerVersion { get; set; }
        
        public string ClientVersion { get; set; }
    }
}
