/*
 * Inventory row for one location on a pod side. It holds product id and barcodes, batch, store,
 * current quantity and MaxQtyPlaced.
 */
namespace WmsCircle.DataPack.Inventory
{
    public class InventoryItem
    {
        /// <summary>
        /// IsSelected is an int flag, like CycleCount.IsSelected.
        /// </summary>
        public int IsSelected { get; set; }
        public int Id { get; set; }
        public string LocationBarCode { get; set; }
        public int PodId { get; set; }
        public int PodSide { get; set; }
        public string Store { get; set; }
        public string Batch { get; set; }
        public int Productid { get; set; }
        /// <summary>
        /// Barcode and ProductBarcode are separate fields; LocationBarCode holds the location.
        /// </summary>
        public string Barcode { get; set; }
        public string ProductBarcode { get; set; }
        public int Quantity { get; set; }
        public int MaxQtyPlaced { get; set; }
        public string CreateTime { get; set; }
        public string UpdateTime { get; set; }
    }
}
