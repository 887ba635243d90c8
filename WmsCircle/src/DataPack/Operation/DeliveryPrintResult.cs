/*
 * Result code and detail for a completed delivery print, decoded from a DELIVERY_COMPLETE_PRINT
 * message.
 */
using WmsCircle.DataPack;

namespace WmsCircle.DataPack.Operation;

public class DeliveryPrintResult
{
    public int ResultCode { get; set; }
    public string ResultDetail { get; set; }
}

public class DeliveryPrintResultMessage : BaseMessageData<DeliveryPrintResult>
{
    public DeliveryPrintResultMessage():base(MessageType.DELIVERY_COMPLETE_PRINT)
    {
        
    }
}
