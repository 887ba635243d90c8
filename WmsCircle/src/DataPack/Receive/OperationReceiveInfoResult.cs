/*
 * Receiving state for one item assignment: the scanned product, its quantities, the pod side and
 * location it goes to, the box colour, and any order not yet confirmed.
 */
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;

namespace WmsCircle.DataPack.Receive;

public class OperationReceiveInfoResult
{
    public int ItemAssignId { get; set; }
    public string PoachingId { get; set; }
    /// <summary>
    /// StationGroupId is a string here, while the receive request types send it as an int.
    /// </summary>
    public string StationGroupId { get; set; }
    public int StationId { get; set; }
    public string RequestNo { get; set; }
    public string Barcode { get; set; }
    public string LotNo { get; set; }
    public string ProductName { get; set; }
    public string ProductImage { get; set; }
    public int Qty { get; set; }
    public int UsableQty { get; set; }
    public int PodId { get; set; }
    public int PodSide { get; set; }
    public string  LocationCode { get; set; }
    public string Status { get; set; }
    public string AssignStatus { get; set; }
    public int ScanProducts { get; set; }
    public int ScanLocations { get; set; }
    /// <summary>
    /// Reuses ColorRGB from the operation namespace, so the colour arrives as three integer
    /// channels.
    /// </summary>
    public ColorRGB BoxColor { get; set; }
    public string ConfirmRequestNo { get; set; }
    public int ScanProductFlag { get; set; }
    public UnConfirmOrder UnConfirmOrder { get; set; }
}
