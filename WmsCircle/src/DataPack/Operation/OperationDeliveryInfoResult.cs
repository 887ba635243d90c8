/*
 * Delivery operation snapshot: the current picking assignment, the box color, print records, bin
 * numbers and the station group's operation status.
 */
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;

namespace WmsCircle.DataPack.Operation
{
    public class OperationDeliveryInfoResult
    {
        public DeliveryItemAssignPicking DeliveryItemAssignPicking { get; set; }
        public ColorRGB BoxColor { get; set; }
        public List<DeliveryPrint> DeliveryPrints { get; set; }
        public List<int> Bins { get; set; }
        public UpdateOperationStatus StationGroupOperationStatus { get; set; }
    }
}
