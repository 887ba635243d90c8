/*
 * Message that wraps one page of archived deliveries, tagged with the archive list request type.
 */
using WmsCircle.DataPack.Base;
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    public class ArchiveDeliveryPageResultMessage: BaseMessageData<DeliveryPageResult>
    {
        public ArchiveDeliveryPageResultMessage(): base(MessageType.GET_DELIVERY_ARCHIVE_LIST_REQUEST)
        {
        }
    }
}
