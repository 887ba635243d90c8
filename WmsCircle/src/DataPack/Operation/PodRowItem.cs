/*
 * One pod layer with its height and location cells.
 */
namespace WmsCircle.DataPack.Operation
{
    public class PodRowItem
    {
        public int Layer { get; set; }
        public int High { get; set; }

        public List<PodLocationItem> PodLocationItems { get; set; }
    }
}
