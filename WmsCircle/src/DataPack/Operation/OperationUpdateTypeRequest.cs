/*
 * Request to switch the task type, stamped with the station group from SystemConfig.GroupId.
 */
namespace WmsCircle.DataPack.Operation
{
    public class OperationUpdateTypeRequest
    {
        public OperationUpdateTypeRequest(String taskType)
        {
            TaskType = taskType;
            StationGroupid = Config.SystemConfig.GroupId;
        }
        public int StationGroupid { get; set; }
        public String TaskType { get; set; }
    }
}
