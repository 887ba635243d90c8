using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 拣选统计结果
    /// </summary>
    public class DeliveryPickingStatistics: BaseMessage
    {
        /// <summary>
        /// 订单数量
        /// </summary>
        public int Orders { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Items { get; set; }

        /// <summary>
        /// 产品数量
        /// </summary>
        public int Products { get; set; }

        /// <summary>
        /// 产品总数量
        /// </summary>
        public int Qty { get; set; }

        /// <summary>
        /// 待分发剩余的数量
        /// </summary>
        public int UnAssignItems { get; set; }
        /// <summary>
        /// 待分发的产品数量已经为拍货
        /// </summary>
        public int UnAssignProducts { get; set; }

        /// <summary>
        /// 待分发的产品总数量
        /// </summary>
        public int UnAssignQty { get; set; }
    }
}
