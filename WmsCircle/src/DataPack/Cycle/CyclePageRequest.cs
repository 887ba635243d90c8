/*
 * Paging request for cycle counts by page and status. The two-argument constructor takes the
 * station group from SystemConfig.GroupId, and the three-argument one takes it from the caller.
 */
namespace WmsCircle.DataPack.Cycle
{
    public class CyclePageRequest
    {
        public CyclePageRequest(int page, String status)
        {
            Page = page;
            Status = status;
            StationGroupid = Config.SystemConfig.GroupId;
        }
        public CyclePageRequest(int page, String status, int stationGroupid)
        {
            Page = page;
            Status = status;
            StationGroupid = stationGroupid;
        }
        public int Page { get; set; }
        public String Status { get; set; }

        public int StationGroupid { get; set; }
    }
}
