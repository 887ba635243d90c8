/*
 * Layout of one pod side as rows of locations, with id, name, side and active flag kept as
 * strings.
 */
namespace WmsCircle.DataPack.Operation
{
    public class PodLayout
    {
        public String PodId { get; set; }
        public String PodName { get; set; }
        public String PodSide { get; set; }
        public String ActiveFlag { get; set; }
        public List<PodRowItem> RowItems { get; set; }
    }
}
