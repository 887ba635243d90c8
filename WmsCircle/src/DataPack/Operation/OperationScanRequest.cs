/*
 * Scan request that carries a barcode. Depending on the constructor, it also carries a request
 * number, a quantity, or a product code and pod id. Fields a constructor does not set stay null or
 * zero.
 */
using WmsCircle.Common;
using WmsCircle.Config;

namespace WmsCircle.DataPack.Operation
{
    public class OperationScanRequest
    {
        public OperationScanRequest(String barCode)
        {
            Barcode = barCode;
        }
        public OperationScanRequest(String barcode, String requestNo)
        {
            Barcode = barcode;
            RequestNo = requestNo;
        }
        public OperationScanRequest(String barcode, String requestNo, int qty)
        {
            Barcode = barcode;
            RequestNo = requestNo;
            // The this prefix is needed because the lowercase property qty shares its name with
            // the parameter.
            this.qty = qty;
        }
        /// <summary>
        /// qty stays 0 here; only the three-argument form sets it.
        /// </summary>
        public OperationScanRequest(String barcode, String requestNo, string productCode, int podId)
        {
            Barcode = barcode;
            RequestNo = requestNo;
            ProductCode = productCode;
            PodId = podId;
        }

        public String Barcode { get; set; }
        public String ProductCode { get; set; }
        public String RequestNo { get; set; }
        public int PodId { get; set; }
        public int qty { get; set; }
    }
}
