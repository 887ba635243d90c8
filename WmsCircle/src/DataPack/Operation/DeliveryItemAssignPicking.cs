/*
 * Data shapes for picking a delivery item: ColorRGB carries one colour as three integer channels,
 * and DeliveryItemAssignPicking joins the item's own fields with the Assign-prefixed fields of its
 * assignment to a pod side, station and location, plus the bin it belongs to.
 */
namespace WmsCircle.DataPack.Operation;
 
public class ColorRGB
{
    /// <summary>
    /// Channels are plain ints, so no range is enforced on any of the three values.
    /// </summary>
    public int ColorR { get; set; }
    public int ColorG { get; set; }
    public int ColorB { get; set; }
}

public class DeliveryItemAssignPicking
{
    public int DeliveryItemID { get; set; }
    public int StationGroupID { get; set; }
    public int StationId { get; set; }
    public string RequestNo { get; set; }
    public string AccountNumber { get; set; }
    public string ItemTask { get; set; }
    public string LocationBarcode { get; set; }
    public string ProductBarcode { get; set; }
    public string ProductCode { get; set; }
    public string Name { get; set; }
    public string ShortName { get; set; }
    public string PutawayBarcode { get; set; }
    public string Sku { get; set; }
    public string LotNo { get; set; }
    public int PackageNum { get; set; }
    public int TaskStatusID { get; set; }
    public int IsLockInventory { get; set; }
    public string Status { get; set; }
    public int Quantity { get; set; }
    public string BrandName { get; set; }
    public int BrandPriority { get; set; }
    public int Size { get; set; }
    public string ProductSize { get; set; }
    public string ImageUrl { get; set; }
    /// <summary>
    /// Timestamps are kept as strings, so any ordering or formatting is up to the caller.
    /// </summary>
    public string UpdateTime { get; set; }
    /// <summary>
    /// From here to AssignUpdateTime the fields describe the assignment rather than the item;
    /// AssignQty and AssignUsableQty are separate counts and neither is derived from Quantity.
    /// </summary>
    public int DeliveryItemAssignID { get; set; }
    public int AssignPodId { get; set; }
    public int AssignPodSide { get; set; }
    public int AssignQty { get; set; }
    public int AssignUsableQty { get; set; }
    public int AssignStationID { get; set; }
    public string AssignLocationBarcode { get; set; }
    public int AssignTaskStatusID { get; set; }
    public string AssignUpdateTime { get; set; }
    public int BinLocation { get; set; }
    public string BinBarcode { get; set; }
    
    /// <summary>
    /// Bin colour is a string here, unlike the integer channels of ColorRGB in this same file.
    /// </summary>
    public string BinColor { get; set; }
}
