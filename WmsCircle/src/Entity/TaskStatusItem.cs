/*
 * Maps a task status id to its text, decoded as a list from a SERVER_USER_TASK_STATUS_LIST
 * message.
 */
using WmsCircle.DataPack;

namespace WmsCircle.Entity;
 
public class TaskStatus
{
    public int TaskStatusID { get; set; }
    public string Status { get; set; }
}

public class TaskStatusResult : BaseMessageList<TaskStatus>
{
    public TaskStatusResult() : base(MessageType.SERVER_USER_TASK_STATUS_LIST)
    {
    }
}
