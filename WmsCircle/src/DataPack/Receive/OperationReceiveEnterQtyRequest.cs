/*
 * Request body carrying only the quantity entered during receiving.
 */
namespace WmsCircle.DataPack.Receive;

public class OperationReceiveEnterQtyRequest
{
    public OperationReceiveEnterQtyRequest(int qty)
    {
        Qty = qty;
    }
    public int Qty { get; set; }
}
