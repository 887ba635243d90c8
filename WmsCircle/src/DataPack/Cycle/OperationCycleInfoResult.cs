using WmsCircle.DataPack.Operation;

namespace WmsCircle.DataPack.Cycle
{
    /// <summary>
    /// State of the current counting step at a station.
    /// </summary>
    public class OperationCycleInfoResult
    {
        /// <summary>
        /// 当前的请求需求单
        /// </summary>
        public string PoachingId { get; set; }
        /// <summary>
        /// 用于区分工作站
        /// </summary>

        public string StationGroupId { get; set; }
        /// <summary>
        /// PodId的工作站
        /// </summary>
        public int StationId { get; set; }
        /// <summary>
        /// 拣选单
        /// </summary>
        public string RequestNo { get; set; }
        /// <summary>
        /// 库位条码
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }

        public string ProductImage { get; set; }
        /// <summary>
        /// Whether the location has been scanned in this step.
        /// </summary>
        public bool ScanFlag { get; set; }
        /// <summary>
        /// 可用数量，对方装置
        /// </summary>
        public int UsableQty { get; set; }

        public int PodId { get; set; }
        /// <summary>
        /// 货架那一面
        /// </summary>
        public int PodSide { get; set; }
        public string LocationCode { get; set; }
        /// <summary>
        /// 大状态 1: 正常， 2: 异常 3:完成
        /// 
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 行状态：1:正常 2 异常 3完成
        /// </summary>
        public string AssignStatus { get; set; }
        /// <summary>
        /// 当前盘点次数的统计
        /// </summary>
        public int ScanProducts { get; set; }
        /// <summary>
        /// 已经盘点的数量
        /// </summary>
        public int ScanLocations { get; set; }

        /// <summary>
        /// 已经盘点的数量
        /// </summary>
        public int ScanCycle { get; set; }
        /// <summary>
        /// Color shown for the active box.
        /// </summary>
        public ColorRGB BoxColor { get; set; }
        /// <summary>
        /// Request number pending confirmation.
        /// </summary>
        public string ConfirmRequestNo { get; set; }
    }
}
