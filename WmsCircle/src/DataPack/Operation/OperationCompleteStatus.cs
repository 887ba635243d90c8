/*
 * Holds the status string returned when an operation completes.
 */
using WmsCircle.DataPack;

namespace WmsCircle.DataPack.Operation;

public class OperationCompleteStatus
{
    public string Status { get; set; }
    
}
