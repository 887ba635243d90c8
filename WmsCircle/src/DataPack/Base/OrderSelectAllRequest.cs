/*
 * Request with a station group id and a status; the one-argument constructor takes the group from
 * SystemConfig.GroupId, which needs the app config registered first.
 */
using WmsCircle.Config;

namespace WmsCircle.DataPack.Base
{
    public class OrderSelectAllRequest
    {
        public OrderSelectAllRequest(int Status)
        {
            StationGroupId = SystemConfig.GroupId;
            this.Status = Status;
        }
        public OrderSelectAllRequest(int stationGroupId, int Status)
        {
            StationGroupId = stationGroupId;
            this.Status = Status;
        }
        
        public int StationGroupId { get; set; }
        
        public int Status { get; set; }
    }
}
