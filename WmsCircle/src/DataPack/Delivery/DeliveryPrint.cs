/*
 * Print record for one request number's bin in a station group. It holds item and quantity counts,
 * the bin barcode and location, a print payload and timestamps kept as strings.
 */
namespace WmsCircle.DataPack.Delivery
{
    public class DeliveryPrint
    {

        public int DeliveryPrintID { get; set; }


        public string RequestNo { get; set; }


        public int StationGroupId { get; set; }


        public string AccountNumber { get; set; }


        public int BinLocation { get; set; }


        public int Items { get; set; }


        public int Qty { get; set; }

        public int UsableQty { get; set; }


        public string BinBarcode { get; set; }


        /// <summary>
        /// PrintData is an opaque string; nothing here parses or checks it.
        /// </summary>
        public string PrintData { get; set; }

        /// <summary>
        /// 打印标记，1：打印单标，2：打印详情单
        /// </summary>
        public int PrintFlag { get; set; }


        public string UpdateTime { get; set; }


        public string CreteTime { get; set; }
        /// <summary>
        /// 换过几次箱子
        /// </summary>
        public string ChangeBinTimes { get; set; }

    }
}
