/*
 * Transport mode status for a station group, decoded from a TRANSPORT_MODE_STATUS message: pods at
 * its stations, bot task states, maintenance flag and update time.
 */
namespace WmsCircle.DataPack.TransportMode;

public class TransportModeStationStatusMessage : BaseMessageData<TransportModeStationStatus>
{
    public TransportModeStationStatusMessage():base(MessageType.TRANSPORT_MODE_STATUS)
    {
        
    }
}

public class TransportModeStationStatus
{

    public string StationGroupId { get; set; }
    public List<PodStation> PodList { get; set; }
    public List<Bot.BotTaskStatus> BotTaskStatus { get; set; }
    
    public bool Maintenance { get; set; }

    public string UpdateTime { get; set; }
}
