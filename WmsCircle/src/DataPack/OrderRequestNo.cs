/*
 * Wraps one order request number; the parameterless constructor leaves it null.
 */
using WmsCircle.Config;
using WmsCircle.Enums;

namespace WmsCircle.DataPack;

public class OrderRequestNo
{
    public OrderRequestNo(){}
    
    public OrderRequestNo(String orderId)
    {
        RequestNo = orderId;
    }
    public string RequestNo { get; set; }
}
