/*
 * Message whose list holds delivery item lines, tagged with the item detail request type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    public class DeliveryItemMessage : BaseMessageList<DeliveryItem>
    {
        public DeliveryItemMessage() : base(MessageType.DELIVERY_GET_DELIVERY_ITEM_DESC_REQUEST) { }
    }
}
