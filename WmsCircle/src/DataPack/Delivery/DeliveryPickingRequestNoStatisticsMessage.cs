/*
 * Message that wraps the statistics of one request number, tagged with the operation statistics
 * request type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 最新一个需求单的统计
    /// </summary>
    public class DeliveryPickingRequestNoStatisticsMessage : BaseMessageData<DeliveryPickingRequestNoStatistics>
    {
        public DeliveryPickingRequestNoStatisticsMessage() : base(MessageType.DELIVERY_OPERATION_GET_STATISTICS_REQUEST)
        {
        }
    }
}
