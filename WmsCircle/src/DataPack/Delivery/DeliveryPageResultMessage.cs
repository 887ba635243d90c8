/*
 * Message that wraps one page of deliveries, tagged with the delivery list request type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    public class DeliveryPageResultMessage: BaseMessageData<DeliveryPageResult>
    {
        public DeliveryPageResultMessage(): base(MessageType.DELIVERY_GET_DELIVERY_LIST_REQUEST)
        {
        }
    }
}
