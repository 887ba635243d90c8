/*
 * Builds a HEARTBEAT request whose payload reports the current menu type and station group, with a
 * fresh msgId from the base constructor.
 */
namespace WmsCircle.DataPack.System;

public class HeartBeatRequest : MessageRequest
{
    public HeartBeatRequest(string stationGroupId,string menuType) : base(MessageType.HEARTBEAT)
    {
        // PickListType is always sent as the fixed string "-1", whatever the caller passes.
        data = new HeartStatus
        {
            CurrentMenuType = menuType,
            StationGroupId = stationGroupId,
            PickListType = "-1"
        };
    }
}

public class HeartStatus
{
    public string CurrentMenuType { get; set; }
    public string StationGroupId { get; set; }
    public string PickListType { get; set; }
}
