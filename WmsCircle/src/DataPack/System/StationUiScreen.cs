/*
 * Pairs a station group id with a UI image string.
 */
namespace WmsCircle.DataPack.System;

public class StationUiScreen
{
    public string StationGroupId { get; set; }
    public string UiImage { get; set; }
}
