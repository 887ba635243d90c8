namespace WmsCircle.Entity;

/// <summary>
/// Data printed on a completed delivery order's label. Each property name is a bind key of the
/// print template.
/// </summary>
public class DeliveryOrderCompletePrintData
{
    public string OrderNo { get; set; }
    public string PrintUser { get; set; }
    public string Status { get; set; }
    public string CompleteTime { get; set; }
    public string PrintTime { get; set; }
    public string AccountNumber { get; set; }
    public string StationGroupId { get; set; }
    public string Products { get; set; }
    public string TotalOfQty { get; set; }
    public string BinId { get; set; }
    public string BinBarcode { get; set; }
    public string PrintFlag { get; set; }
}
