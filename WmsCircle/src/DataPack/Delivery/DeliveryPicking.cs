namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// Per-bin picking progress for a request; remaining fields fall as items are picked.
    /// </summary>
    public class DeliveryPicking
    {
        /// <summary>
        /// 需求单
        /// </summary>
        public string RequestNo { get; set; }
        public int StoreId { get; set; }
        public int Bin { get; set; }
        /// <summary>
        /// 产品数量
        /// </summary>
        public int OfProducts { get; set; }
        /// <summary>
        /// 产品总数量
        /// </summary>
        public int Qty { get; set; }
        /// <summary>
        /// 产品剩余数量
        /// </summary>
        public int RemainingOfProducts { get; set; }
        /// <summary>
        /// 产品剩余总数量
        /// </summary>
        public int RemainingQty { get; set; }
    }
}
