namespace WmsCircle.DataPack.Cycle
{
    /// <summary>
    /// 批量盘点的统计
    /// </summary>
    public class CycleBatchStatistics
    {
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
        /// 最后一个货架的编码
        /// </summary>
        public String ConfirmRequestNo { get; set; }
    }
}
