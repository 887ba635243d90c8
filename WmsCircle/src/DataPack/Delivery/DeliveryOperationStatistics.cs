using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 拣选操作的一些统计
    /// </summary>
    public class DeliveryOperationStatistics
    {
        /// <summary>
        /// 待分发统计 包括 订单列表 和 最后一个订单的状态 如果存在
        /// </summary>
        public DeliveryUnAssignStatistics UnAssignStatistics { get; set; }
        /// <summary>
        /// 拣选统计  最后一次拣选统计结果
        /// </summary>
        public DeliveryPickingStatistics PickingStatistics { get; set; }

        /// <summary>
        /// 需求的统计
        /// </summary>
        public List<DeliveryPickingRequestNoStatistics> PickingRequestStatistics { get; set; }

        /// <summary>
        /// 当前工作站的状态
        /// </summary>
        public int OrderStatus { get; set; }

        /// <summary>
        /// 当前暂停状态
        /// </summary>
        public int PauseStatus { get; set; }

        /// <summary>
        /// 订单是否在运行
        /// </summary>
        public bool IsOperationRunning { get; set; }
    }
}
