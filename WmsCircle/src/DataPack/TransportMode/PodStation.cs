/*
 * Places a pod at grid coordinates with its station and location index.
 */
namespace WmsCircle.DataPack.TransportMode;

public class PodStation
{
    public int PodId { get; set; }
    public int XCord { get; set; }
    public int YCord { get; set; }
    public int StationId { get; set; }

    public int LocationIndex { get; set; }

}
