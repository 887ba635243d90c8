/*
 * Filter and paging criteria for listing receive orders. Station group, status, time range, order
 * number and product codes narrow the result, while EveryPageCount and CurrentPage choose the page
 * returned.
 */
namespace WmsCircle.DataPack.Receive
{
    public class ReceivePageRequest
    {
        
        public int StationGroupId
        {
            get;
            set;
        }

        public int OrderStatusId
        {
            get;
            set;
        }
        
        public string StartTime
        {
            get;
            set;
        }
        
        public string EndTime
        {
            get;
            set;
        }
        public string RequestNo
        {
            get;
            set;
        }

        public string ProductCode
        {
            get;
            set;
        }
        
        public string ProductBarcode
        {
            get;
            set;
        }
        /// <summary>
        /// Neither paging value has a default, so both start at 0 unless the caller assigns them.
        /// </summary>
        public int EveryPageCount
        {
            get;
            set;
        }

        public int CurrentPage
        {
            get;
            set;
        }

    }
}
