/*
 * Message that wraps the delivery operation snapshot, tagged with the order info type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Operation
{
    public class OperationDeliveryInfoResultMessage: BaseMessageData<OperationDeliveryInfoResult>
    {
        public OperationDeliveryInfoResultMessage(): base(MessageType.DELIVERY_OPERATION_ORDER_INFO)
        {
        }
    }
}
