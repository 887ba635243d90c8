/*
 * Inventory search filters: pod, location code, product name and barcode.
 */
namespace WmsCircle.DataPack.Inventory
{
    public class InventorySearchRequest
    {
        public int PodId { get; set; }
        public string LocationCode { get; set; }
        public string ProductName { get; set; }
        public string BarCode { get; set; }
    }
}
