/*
 * Per-item receive row: order number, barcode, lot, product name and image, total and usable
 * quantity, location code and status.
 */
using WmsCircle.DataPack.Delivery;

namespace WmsCircle.DataPack.Receive;

public class ReceiveSameItemsResult
{
    public string PoachingId { get; set; }
    public string RequestNo { get; set; }
    public string Barcode { get; set; }
    public string LotNo { get; set; }
    public string ProductName { get; set; }
    public string ProductImage { get; set; }
    public int Qty { get; set; }
    /// <summary>
    /// UsableQty is stored apart from Qty, and nothing here keeps the two consistent.
    /// </summary>
    public int UsableQty { get; set; }
    public string LocationCode { get; set; }
    public string Status { get; set; }
}
