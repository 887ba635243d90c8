/*
 * Request naming one request number and status; the station group always comes from
 * SystemConfig.GroupId, so the app config must be registered before construction.
 */
using WmsCircle.Config;

namespace WmsCircle.DataPack.Base
{
    public class OrderSelectRequest
    {
        public OrderSelectRequest(string RequestNo, int Status)
        {
            this.RequestNo = RequestNo;
            this.Status = Status;
            StationGroupId = SystemConfig.GroupId;
            
        }
        
        public string RequestNo { get; set; }
        
        public int Status { get; set; }
        
        public int StationGroupId { get; set; }
    }
}
