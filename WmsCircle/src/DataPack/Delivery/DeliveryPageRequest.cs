namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// Paging filter; CurrentPage and EveryPageCount choose the page slice.
    /// </summary>
    public class DeliveryPageRequest
    {
        /// <summary>
        /// 分区ID
        /// </summary>
        public int StationGroupId { get; set; }

        /// <summary>
        /// 状态ID; null asks for orders of any status.
        /// </summary>
        public int? OrderStatusId { get; set; }

        public String StartTime { get; set; }

        public String EndTime { get; set; }
        /// <summary>
        /// 任务类型
        /// </summary>
        public int DeliveryTypeID { get; set; }

        public String AccountNumber { get; set; }

        public String OrderNumber { get; set; }

        public String RequestNo { get; set; }

        public String ProductCode { get; set; }

        /// <summary>
        /// Page size; together with CurrentPage, page 2 of size 20 covers rows 21 to 40.
        /// </summary>
        public int EveryPageCount { get; set; }

        public int CurrentPage { get; set; }
    }
}
