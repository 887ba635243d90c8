/*
 * One page of cycle-count records, shaped like ListPage but not derived from it.
 */
namespace WmsCircle.DataPack.Cycle
{
    public class CyclePageResult
    {
        public List<CycleCount> Items { get; set; }
        public int CurrentPage { get; set; }
        public int TotalPage { get; set; }
        public int Total { get; set; }
    }
}
