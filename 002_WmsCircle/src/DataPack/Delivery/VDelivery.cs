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
    
    }
}
