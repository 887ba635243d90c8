/*
 * OperationAutoRequest sends an auto-check flag for the configured station group.
 * OperationChangeQtyResult is the reply to an assign quantity change, decoded from a
 * DELIVERY_UPDATE_ITEM_ASSIGN_QTY_REQUEST message, and carries the resulting quantity.
 */
using WmsCircle.Config;
using WmsCircle.DataPack;

namespace WmsCircle.DataPack.Operation;

public class OperationAutoRequest{
    public OperationAutoRequest(bool auto)
    {
        AutoChecked = auto;
        // Read once at construction, so a later change to SystemConfig.GroupId does not reach an
        // existing request.
        StationGroupId = SystemConfig.GroupId;
    }
    public int StationGroupId { get; set; }
    public bool AutoChecked { get; set; }
    
}

public class OperationChangeQtyResult
{
    public int ResultCode { get; set; }
    public string ResultDetail { get; set; }
    public int Qty { get; set; }
}

public class OperationChangeQtyResultMessage : BaseMessageData<OperationChangeQtyResult>
{
    public OperationChangeQtyResultMessage():base(MessageType.DELIVERY_UPDATE_ITEM_ASSIGN_QTY_REQUEST)
    {
    }
}
