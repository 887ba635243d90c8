/*
 * Carries one bin scan: the order number and status, the bins removed and added, the bin message
 * type and the scanned bin and putaway barcodes.
 */
namespace WmsCircle.Common
{
    public class ScanBinData
    {
        public string OrderNo { get; set; }
        public string OrderStatus { get; set; }
        public int RemoveBin { get; set; }
        public int NewBin { get; set; }
        public string BinBarcode { get; set; }
        public string BinMessageType { get; set; }
        public string PutawayBarcode { get; set; }
    }
}
