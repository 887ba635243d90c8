/*
 * Decodes a list of stations from a GET_STATIONS message.
 */
using WmsCircle.Entity;

namespace WmsCircle.DataPack.TransportMode;

public class StationMessage:BaseMessageList<Station>
{
    public StationMessage():base(MessageType.GET_STATIONS)
    {
        
    }
}
