/*
 * One station on the floor grid: coordinates, type, side, group, availability flags, and counts of
 * incoming bots.
 */
using Newtonsoft.Json;

namespace WmsCircle.Entity;
 
public class Station{
    public int StationID { get; set; }
    public int X_Cord { get; set; }
    public int Y_Cord { get; set; }
    public string StationType { get; set; }
    /// <summary>
    /// LifterUp, IsOperational and IsAvailable are ints rather than bools.
    /// </summary>
    public int LifterUp { get; set; }
    public int IsOperational { get; set; }
    public int StationSide { get; set; }
    public int StationGroupId { get; set; }
    public int IsAvailable { get; set; }
    public int PodDrop { get; set; }
    public int NumIncomingBots { get; set; }
    public int CurrentNumOfIncomingBots { get; set; }
}
