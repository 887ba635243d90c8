/*
 * Transport task decoded from a TRANSPORT_MODE_TASK message: order name, pod, bot and station ids,
 * and named string parameters.
 */
namespace WmsCircle.DataPack.TransportMode;

public class TransportOrderTordatraMessage : BaseMessageData<TransportOrderTordatra>
{
    public TransportOrderTordatraMessage() : base(MessageType.TRANSPORT_MODE_TASK)
    {
    }
}

public class TransportOrderTordatra
{

    public string OrderName { get; set; }
    public int PodId;
    public int BotId;
    public int StationId;

    public Dictionary<string, string> TaskParams;

}
