/*
 * Message that wraps queue consumer status, tagged with the queue server status type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.MqServer
{
    public class ConsumerStatusResultMessage : BaseMessageData<MqConsumerStatus>
    {
        public ConsumerStatusResultMessage() : base(MessageType.MQ_SERVER_STATUS) { }
    }
}
