/*
 * Start-up report from a client device: its id and IP, and with the longer constructor also the
 * client version, language, OS and OS version.
 */
namespace WmsCircle.DataPack.Login
{
    public class DeviceStartRequest
    {
        /// <summary>
        /// The short form sets only the device id and client IP; the version, language and OS
        /// fields stay null.
        /// </summary>
        public DeviceStartRequest(string _deviceId, string _clientIp)
        {
            DeviceId = _deviceId;
            ClientIp = _clientIp;
        }
        public DeviceStartRequest(string deviceId, string clientIp, string clientVersion, string language, string os, string osVersion)
        {
            DeviceId = deviceId;
            ClientIp = clientIp;
            ClientVersion = clientVersion;
            Language = language;
            Os = os;
            OsVersion = osVersion;
        }
        public String DeviceId { get; set; }

        public String ClientIp { get; set; }

        public String ClientVersion { get; set; }

        public String Language { get; set; }

        public String Os { get; set; }

        public String OsVersion { get; set; }
    }
}
