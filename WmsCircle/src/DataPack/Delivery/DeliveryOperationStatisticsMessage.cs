/*
 * Message that wraps the delivery operation statistics, tagged with the operation statistics type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    public class DeliveryOperationStatisticsMessage : BaseMessageData<DeliveryOperationStatistics>
    {
        public DeliveryOperationStatisticsMessage() : base(MessageType.DELIVERY_OPERATION_STATISTICS)
        {
        }
    }
}
