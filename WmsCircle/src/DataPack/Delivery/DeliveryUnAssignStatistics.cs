using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 待分发
    /// </summary>
    public class DeliveryUnAssignStatistics
    {
        public DeliveryUnAssignStatistics()
        {
            // Explicit zeros match int defaults.
            Items = Products = Qty = Orders = 0;
        }
        public int Orders { get; set; }

        /// <summary>
        /// 订单行数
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
    }
}
