/*
 * Request carrying one station group id, taken from SystemConfig.GroupId by default or passed in
 * explicitly.
 */
using WmsCircle.Config;

namespace WmsCircle.DataPack;
 
public class StationGroupIdRequest
{
    public StationGroupIdRequest()
    {
        StationGroupId = SystemConfig.GroupId;
    }
    
    public StationGroupIdRequest(int stationGroupId)
    {
        StationGroupId = stationGroupId;
    }
    
    public int StationGroupId { get; set; }
}
