/*
 * Scan request sending a product code together with the station group id read from
 * SystemConfig.GroupId at construction.
 */
using WmsCircle.Config;

namespace WmsCircle.DataPack.Receive;

public class OperationReceiveScanRequest
{
    public OperationReceiveScanRequest(string procutCode)
    {
        StationGroupId = SystemConfig.GroupId;
        ProductCode = procutCode;
    }
    public int StationGroupId { get; set; }
    public string ProductCode { get; set; }
}
