/*
 * Pairs a receive summary with an integer status value.
 */
namespace WmsCircle.DataPack.Receive
{
    public class ReceiveItemDynamic
    {
        public VReceive Item { get; set; }
        
        public int Status { get; set; }

    }
}
