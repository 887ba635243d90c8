/*
 * Scan outcome: a numeric code and detail text.
 */
namespace WmsCircle.DataPack.Operation
{
    public class OperationScanResult
    {
        public int ResultCode { get; set; }
        public String ResultDetail { get; set; }
    }
}
