/*
 * Identifies a rack and one of its faces, both as strings.
 */
using WmsCircle.Config;

namespace WmsCircle.DataPack.Rack;

public class RackRequest
{
    public string RackId { get; set; }
    public string Rackface { get; set; }
}
