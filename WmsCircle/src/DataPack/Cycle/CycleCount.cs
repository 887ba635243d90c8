/*
 * One cycle-count record: station, rack and product barcodes, expected quantity, priority,
 * selection flag, status and timestamps.
 */
using System;

namespace WmsCircle.DataPack.Cycle
{
    public class CycleCount
    {
        public int Id { get; set; }

        /// <summary>
        /// 盘点编号
        /// </summary>
        public String RequestNo { get; set; }

        public int Priority { get; set; } 

        /// <summary>
        /// StationId and StationGroupid are strings here, while CyclePageRequest carries the group
        /// id as an int.
        /// </summary>
        public string StationId { get; set; }
        /// <summary>
        /// 机器人背着的Rack编码
        /// </summary>
        public string RackBarcode { get; set; }
        /// <summary>
        /// 这个位置预期的数量
        /// </summary>
        public int ExpectedQuantity { get; set; }
        /// <summary>
        /// 产品条码
        /// </summary>
        public string ProductBarcode { get; set; }

        /// <summary>
        /// 分区ID
        /// </summary>
        public string StationGroupid { get; set; }

        /// <summary>
        /// IsSelected is an int flag, not a bool.
        /// </summary>
        public int IsSelected { get; set; }

        public String Status { get; set; }

        /// <summary>
        /// Both timestamps stay strings as received; nothing here parses them.
        /// </summary>
        public String UpdateTime { get; set; }
        public String CreateTime { get; set; }
    }
}
