/*
 * Completes receiving for one item assignment id, stamped with the station group from SystemConfig
 * at construction.
 */
using WmsCircle.Config;

namespace WmsCircle.DataPack.Receive;

public class ReceiveOperationCompleteRequest
{
    public ReceiveOperationCompleteRequest(int id)
    {
        StationGroupId = SystemConfig.GroupId;
        ItemAssignId = id;
    }
    public int StationGroupId { get; set; }
    public int ItemAssignId { get; set; }
}
