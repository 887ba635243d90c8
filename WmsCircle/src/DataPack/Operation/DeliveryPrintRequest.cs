/*
 * Request body pairing a station group id with a delivery print id; both must be supplied at
 * construction.
 */
namespace WmsCircle.DataPack.Operation;

public class  DeliveryPrintRequest{
    public int  StationGroupId { get; set; }
    public int  DeliveryPrintId { get; set; }

    public DeliveryPrintRequest(int stationGroupId, int deliveryPrintId)
    {
        StationGroupId = stationGroupId;
        DeliveryPrintId = deliveryPrintId;
    }
}
