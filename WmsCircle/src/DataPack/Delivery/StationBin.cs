/*
 * One bin at a station with its barcode, location and request number; Status is an int.
 */
namespace WmsCircle.DataPack.Delivery
{
    public class StationBin
    {
        public String BinBarcode { get; set; }
        public int BinLocation { get; set; }
        public String RequestNo { get; set; }
        /// <summary>
        /// 是否处理过了
        /// </summary>
        public int Status { get; set; }
    }
}
