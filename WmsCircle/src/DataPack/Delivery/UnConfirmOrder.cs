/*
 * Order awaiting confirmation, with its bin location and completion flag.
 */
namespace WmsCircle.DataPack.Delivery
{
    public class UnConfirmOrder
    {
        public String OrderNo { get; set; }

        public int BinLocation { get; set; }
        public bool IsAllComplete { get; set; }
    }
}
