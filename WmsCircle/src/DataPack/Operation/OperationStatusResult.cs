/*
 * Station operation status: task type, running flag, pending task and order confirmation data, and
 * a bin removal value.
 */
namespace WmsCircle.DataPack.Operation
{
    public class OperationStatusResult
    {
        public string TaskType { get; set; }
        public bool TaskRunning { get; set; }
        public string UnCompleteTask { get; set; }
        public string ConfirmCompleteOrder { get; set; }
        public int ConfirmOrderType { get; set; }
        public int RemoveStationBin { get; set; }
    }
}
