/*
 * Message that wraps a login result, tagged as a re-login.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Login
{
    public class ReLoginResultMessage : BaseMessageData<LoginResult>
    {
        public ReLoginResultMessage() : base(MessageType.RE_LOGIN)
        {
        }
    }
}
