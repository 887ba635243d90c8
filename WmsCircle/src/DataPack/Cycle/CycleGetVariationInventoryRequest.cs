/*
 * Query window for inventory variation results, fixed at construction.
 */
namespace WmsCircle.DataPack.Cycle
{
    public class CycleGetVariationInventoryRequest
    {
        public CycleGetVariationInventoryRequest()
        {
            //每次查询会统计 前一天 3天的盘点结果
            DateTime toDay = DateTime.Today;
            DateTime endDay = new DateTime(toDay.Year, toDay.Month, toDay.Day);
            // For a run on day D, BeginTime is D-3 at 00:00:00 and EndTime is D at 00:00:00.
            BeginTime = endDay.AddDays(-3).ToString("yyyy-MM-dd HH:mm:ss");
            EndTime = endDay.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public String BeginTime { get; set; }
        public String EndTime { get; set; }
    }
}
