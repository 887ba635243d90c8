/*
 * Message that wraps the unassigned delivery statistics, tagged with the unassigned statistics
 * request type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 最新一个需求单的统计
    /// </summary>
    public class DeliveryUnAssignStatisticsMessage : BaseMessageData<DeliveryUnAssignStatistics>
    {
        public DeliveryUnAssignStatisticsMessage() : base(MessageType.DELIVERY_OPERATION_GET_UN_ASSIGN_STATISTICS_REQUEST)
        {
        }
    }
}
