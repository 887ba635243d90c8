/*
 * Sends an item assignment id with a quantity; unlike the other receive requests it takes no
 * station group from SystemConfig.
 */
using WmsCircle.Config;

namespace WmsCircle.DataPack.Receive;

public class ReceiveShortRequest
{
    public  ReceiveShortRequest(int itemAssignId, int itemAssignQty){
        ItemAssignId = itemAssignId;
        ItemAssignQty = itemAssignQty;
    }
    
    public int ItemAssignId { get; set; }
    public int ItemAssignQty { get; set; }
}
