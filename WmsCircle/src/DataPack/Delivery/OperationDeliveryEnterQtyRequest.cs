/*
 * Request that carries the quantity entered during a delivery operation.
 */
namespace WmsCircle.DataPack.Delivery
{
    public class OperationDeliveryEnterQtyRequest
    {
        public OperationDeliveryEnterQtyRequest(int qty)
        {
            Qty = qty;
        }
        public int Qty { get; set; }
    }
}
