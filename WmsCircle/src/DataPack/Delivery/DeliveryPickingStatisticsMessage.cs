/*
 * Message that wraps picking statistics, tagged with the picking statistics request type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    public class DeliveryPickingStatisticsMessage : BaseMessageData<DeliveryPickingStatistics>
    {
        public DeliveryPickingStatisticsMessage() : base(MessageType.DELIVERY_OPERATION_GET_PICKING_STATISTICS_REQUEST)
        {
        }
    }
}
