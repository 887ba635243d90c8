/*
 * Quantity entered for one assigned item within a station group.
 */
namespace WmsCircle.DataPack.Operation
{
    public class OperationEnterQtyRequest
    {
        public int StationGroupId { get; set; }
        public int AssignItemId { get; set; }
        public int Qty { get; set; }
    }
}
