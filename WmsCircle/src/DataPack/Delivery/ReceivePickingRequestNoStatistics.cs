namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 单个需求单号的统计
    /// </summary>
    public class ReceivePickingRequestNoStatistics
    {
        /// <summary>
        /// 需求单
        /// </summary>
        public string RequestNo { get; set; }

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
        /// 待分发的产品数量已经为拍货
        /// </summary>
        public int UnAssignProducts { get; set; }

        /// <summary>
        /// 待分发的产品总数量
        /// </summary>
        public int UnAssignQty { get; set; }

        /// <summary>
        /// AccountNumber is an int here.
        /// </summary>
        public int AccountNumber { get; set; }

        public int BinLocation { get; set; }
    }
}
