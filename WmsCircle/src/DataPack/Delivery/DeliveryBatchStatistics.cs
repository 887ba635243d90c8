namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 批量拣选的统计
    /// </summary>
    public class DeliveryBatchStatistics
    {
        /// <summary>
        /// 订单类型
        /// </summary>
        public string OrderType { get; set; }

        /// <summary>
        /// 完成订单数
        /// </summary>
        public int Orders { get; set; }

        /// <summary>
        /// 完成行数
        /// </summary>
        public int Items { get; set; }

        /// <summary>
        /// 异常订单数
        /// </summary>
        public int Unusual { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public String StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public String EndTime { get; set; }

        /// <summary>
        /// 最后一个请求货架的订单号
        /// </summary>
        public String LastRequestNo { get; set; }

        /// <summary>
        /// 最后一个需求的Bin方框
        /// </summary>
        public String LastBinBarcode { get; set; }
    }
}
