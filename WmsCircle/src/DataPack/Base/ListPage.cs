/*
 * One page of a paged list, with its page position and totals.
 */
namespace WmsCircle.DataPack.Base
{
    public class ListPage<T>
    {
        public List<T> Items { get; set; }

        public int CurrentPage { get; set; }

        public int Total { get; set; }

        public int TotalPage { get; set; }
    }
}
