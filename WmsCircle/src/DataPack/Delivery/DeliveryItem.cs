namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// One order line to pick, with product, location and quantity.
    /// </summary>
    public class DeliveryItem
    {
        public int DeliveryItemID { get; set; }

        public int StationId { get; set; }

        public string RequestNo { get; set; }

        public String ItemTask { get; set; }

        public string LocationBarcode { get; set; }

        public string ProductBarcode { get; set; }

        public string ProductCode { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public string PutawayBarcode { get; set; }

        public string Sku { get; set; }

        public string LotNo { get; set; }

        public int PackageNum { get; set; }

        /// <summary>
        /// Status text alongside numeric TaskStatusID; both describe the line state.
        /// </summary>
        public string Status { get; set; }

        public int TaskStatusID { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// 牌子
        /// </summary>
        public string BrandName { get; set; }
        /// <summary>
        /// 牌子优先级
        /// </summary>
        public int BrandPriority { get; set; }
        /// <summary>
        /// 尺寸
        /// </summary>
        public int Size { get; set; }
        /// <summary>
        /// 尺寸 字符串描述
        /// </summary>
        public string ProductSize { get; set; }

        public string ImageUrl { get; set; }

        public String UpdateTime { get; set; }

        /// <summary>
        /// 实发
        /// </summary>
        public int OutQuantity { get; set; }

        /// <summary>
        /// 异常
        /// </summary>
        public int ExpQty { get; set; }

        /// <summary>
        /// Set on a line whose product has been scanned; local to the client.
        /// </summary>
        public bool IsChecked { get; set; }

        public int ProductBarcodeScanQuantity { get; set; }
    }
}
