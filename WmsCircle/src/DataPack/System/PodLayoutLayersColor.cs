/*
 * Colour for a layer count within a pod model, as three integer channels plus status and update
 * time.
 */
namespace WmsCircle.DataPack.System;

public class PodLayoutLayersColor
{

    public int Id { get; set; }
    public int Layers { get; set; }
    public int ColorR { get; set; }
    public int ColorG { get; set; }
    public int ColorB { get; set; }
    public int ModelId { get; set; }
    public int Status { get; set; }
    public string UpdateTime { get; set; }
}
