/*
 * Message whose list holds robot task states, tagged with the robot status type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Operation
{
    public class RobotTaskStatusMessage : BaseMessageList<RobotTaskStatus>
    {
        public RobotTaskStatusMessage() : base(MessageType.OPERATION_DELIVERY_ROBOT_STATUS) { }
    }
}
