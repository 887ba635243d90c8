/*
 * Maintenance reply with result text, numeric code, data string, type and identifier, decoded from
 * an OPERATION_MAINTENANCE_OFF message.
 */
namespace WmsCircle.DataPack.System;

public class MaintenanceResult
{
    public string Result { get; set; }
    public int Code { get; set; }
    public string Data { get; set; }
    public int Type { get; set; }
    public string Uuid { get; set; }
}

public class MaintenanceResultMessage : BaseMessageData<MaintenanceResult>
{
    public MaintenanceResultMessage() : base(MessageType.OPERATION_MAINTENANCE_OFF)
    {
    }
}
