/*
 * Message that wraps navigation status, tagged with the execute order task request type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Operation
{
    public class ResultNavStatusMessage : BaseMessageData<ResultNavStatus>
    {
        public ResultNavStatusMessage() : base(MessageType.DELIVERY_EXECUTE_ORDER_TASK_REQUEST) { }
    }
}
