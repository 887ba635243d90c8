/*
 * Page of delivery summaries (VDelivery) built on ListPage.
 */
using WmsCircle.DataPack.Base;

namespace WmsCircle.DataPack.Delivery
{
    public class DeliveryPageResult : ListPage<VDelivery>
    {
        public DeliveryPageResult()
        {
        }
    }
}
