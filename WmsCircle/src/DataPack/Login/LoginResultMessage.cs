/*
 * Message that wraps a login result, tagged as a user login.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Login
{
    public class LoginResultMessage : BaseMessageData<LoginResult>
    {
        public LoginResultMessage() : base(MessageType.USER_LOGIN) {
        }
    }
}
