namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// Order row in paged lists; higher Priority ranks first.
    /// </summary>
    public class VDelivery
    {
        public string RequestNo { get; set; }

        public string OrderNumber { get; set; }

        public string OrderDate { get; set; }

        public string AccountNumber { get; set; }

        /// <summary>
        /// StationGroupID is a string here, unlike int ids in requests.
        /// </summary>
        public string StationGroupID { get; set; }

        /// <summary>
        /// 优先级 数字越大优先级越高
        /// </summary>
        public int Priority { get; set; }

        public int Items { get; set; }

        public string Status { get; set; }


        public int TaskStatusID { get; set; }

        public int Products { get; set; }

        public int TotalQty { get; set; }

        public string DeliveryTypeName { get; set; }

        public int DeliveryTypeID { get; set; }

        private string _label;

        /// <summary>
        /// Title of the order card; the request number unless the server sends its own label.
        /// </summary>
        public string Label
        {
            get => _label ?? RequestNo;
            set => _label = value;
        }

        public int TotalAssignQty { get; set; }

        public int TotalAbnormalQty { get; set; }

        public int TotalCompleteQty { get; set; }

        /// <summary>
        /// Lines shown inside the order card, when the server sends them with the order.
        /// </summary>
        public List<DeliveryItem> ItemsDetails { get; set; }

        /// <summary>
        /// Ticked on the card for a batch choice; local to the client.
        /// </summary>
        public bool IsSelect { get; set; }

        public DeliveryReceiptStatus ReceiptStatus { get; set; }
    }

    /// <summary>
    /// Tick state of an order that is chosen for a batch.
    /// </summary>
    public class DeliveryReceiptStatus
    {
        public bool IsChecked { get; set; }
    }
}
