/*
 * Request sent for a bin scan. Each constructor sets the station group from SystemConfig.GroupId
 * and the bin id. A constructor sets at most one of the request number and the bin barcode, and
 * the other stays null.
 */
using WmsCircle.Config;

namespace WmsCircle.DataPack.Delivery
{
    public class ScanBinRequest
    {
        public ScanBinRequest(String requestNo, int binId)
        {
            StationGroupId = SystemConfig.GroupId;
            BinId = binId;
            RequestNo = requestNo;
        }

        /// <summary>
        /// Neither RequestNo nor BinBarcode is set by this form.
        /// </summary>
        public ScanBinRequest(int binId)
        {
            StationGroupId = SystemConfig.GroupId;
            BinId = binId;
        }

        public ScanBinRequest(int binId, String binBarcode)
        {
            StationGroupId = SystemConfig.GroupId;
            BinId = binId;
            BinBarcode = binBarcode;
        }
        public String RequestNo
        {
            get; set;
        }
        public int StationGroupId { get; set; }
        public int BinId { get; set; }
        public String BinBarcode { get; set; }
    }
}
