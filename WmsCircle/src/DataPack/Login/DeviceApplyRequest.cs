/*
 * Device application request with device id, client IP and an integer status, all set by its
 * constructor.
 */
namespace WmsCircle.DataPack.Login
{
    public class DeviceApplyRequest
    {
        public DeviceApplyRequest(string _deviceId, string _clientIp, int _status)
        {
            DeviceId = _deviceId;
            ClientIp = _clientIp;
            Status = _status;
        }

        public String DeviceId { get; set; }

        public String ClientIp { get; set; }

        public int Status { get; set; }
    }
}
