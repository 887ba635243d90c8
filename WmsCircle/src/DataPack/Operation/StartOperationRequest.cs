/*
 * Request to start an operation for a station group, taken from SystemConfig.GroupId unless passed
 * in.
 */
namespace WmsCircle.DataPack.Operation
{
    public class StartOperationRequest
    {
        public StartOperationRequest()
        {
            StationGroupid = Config.SystemConfig.GroupId;
        }
        public StartOperationRequest(int stationGroupId)
        {
            StationGroupid = stationGroupId;
        }
        public int StationGroupid { get; set; }
    }

}
