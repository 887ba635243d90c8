/*
 * Request that names a pod, one of its sides and a picking id; its constructor sets all three.
 */
namespace WmsCircle.DataPack.Delivery
{
    public class OperationDeliverySameItemsRequest
    {
        public OperationDeliverySameItemsRequest(int podId, int podSide, string poachingId)
        {
            PodId = podId;
            PodSide = podSide;
            PoachingId = poachingId;
        }
        public int PodId { get; set; }
        public int PodSide { get; set; }
        public string PoachingId { get; set; }
    }
}
