/*
 * Message whose list holds menus, tagged with the role menu type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Login
{
    public class MenuResult : BaseMessageList<Menu>
    {
        public MenuResult() : base(MessageType.USER_ROLE_MENU) { 
        }
    }
}
