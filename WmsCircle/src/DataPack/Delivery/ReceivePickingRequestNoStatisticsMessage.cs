/*
 * Message that wraps one request number's receive statistics under the same message type as
 * DeliveryPickingRequestNoStatisticsMessage.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 最新一个需求单的统计
    /// </summary>
    public class ReceivePickingRequestNoStatisticsMessage : BaseMessageData<ReceivePickingRequestNoStatistics>
    {
        public ReceivePickingRequestNoStatisticsMessage() : base(MessageType.DELIVERY_OPERATION_GET_STATISTICS_REQUEST)
        {
        }
    }
}
