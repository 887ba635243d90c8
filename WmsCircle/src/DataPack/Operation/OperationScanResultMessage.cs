/*
 * Message that wraps a scan result, tagged with the complete item assignment request type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Operation
{
    public class OperationScanResultMessage : BaseMessageData<OperationScanResult>
    {
        public OperationScanResultMessage(): base(MessageType.DELIVERY_COMPLETE_ITEM_ASSIGN_REQUEST)
        {
        }
    }
}
