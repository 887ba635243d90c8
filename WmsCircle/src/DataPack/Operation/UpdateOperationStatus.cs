/*
 * Operation status update for a station group; Status and OrderStatus stay 0 until set.
 */
namespace WmsCircle.DataPack.Operation
{
    public class UpdateOperationStatus
    {
        public UpdateOperationStatus(int stationGroupId)
        {
            StationGroupId = stationGroupId;
        }
        public int StationGroupId { get; set; }
        public int Status { get; set; }
        public int OrderStatus { get; set; }
    }
}
