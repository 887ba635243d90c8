using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Receive
{
    public class OperationReceiveInfoResultMessage : BaseMessageData<OperationReceiveInfoResult>
    {
        /// <summary>
        /// Binds the receiving task payload to the OPERATION_RECEIVE_INFO message type.
        /// </summary>
        public OperationReceiveInfoResultMessage() : base(MessageType.OPERATION_RECEIVE_INFO)
        {
        }
    }
}
