/*
 * Message whose list holds delivery items, tagged with the archived item detail request type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    public class ArchiveDeliveryItemMessage: BaseMessageList<DeliveryItem>
    {
        public ArchiveDeliveryItemMessage(): base(MessageType.GET_ARCHIVE_DELIVERY_ITEM_DESC_REQUEST)
        {
        }
    }
}
