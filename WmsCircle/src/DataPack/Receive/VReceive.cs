/*
 * Summary row for one receive order: priority, task status, station group, timestamps, item and
 * product counts, and two total quantities.
 */
namespace WmsCircle.DataPack.Receive
{
    public class VReceive
    {
        public int ReceiveID { get; set; }

        public string RequestNo { get; set; }

        public int Priority { get; set; }

        public int TaskStatusID { get; set; }

        public int StationGroupID { get; set; }

        public string CreateTime { get; set; }

        public string UpdateTime { get; set; }
        
        public string Status { get; set; }
        
        public int Items { get; set; }

        public int Products { get; set; }

        /// <summary>
        /// TotalQty and RealQty are independent integers, so any difference between them must be
        /// computed by the caller.
        /// </summary>
        public int TotalQty { get; set; }

        public int RealQty { get; set; }
    }
}
