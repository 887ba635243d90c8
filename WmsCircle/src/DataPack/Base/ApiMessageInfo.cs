/*
 * Envelope for an API message: a message type name, a message id, a result string and an untyped
 * data payload. The parameterless constructor leaves every field null.
 */
using WmsCircle.Common;

namespace WmsCircle.DataPack.Base
{
    public class ApiMessageInfo
    {
        public ApiMessageInfo()
        {
        }

        public ApiMessageInfo(MessageType type)
        {
            // The enum member's name, not its number, becomes the type; each typed constructor
            // also creates a new GUID string for msgId.
            messageType = type.ToString();
            msgId = Guid.NewGuid().ToString();
        }

        public ApiMessageInfo(MessageType type, Object _data)
        {
            messageType = type.ToString();
            msgId = Guid.NewGuid().ToString();
            data = _data;
        }

        public string msgId
        {
            get; set;
        }

        public String result { get; set; }

        public Object data { get; set; }

        public String messageType { get; set; }

    }
}
