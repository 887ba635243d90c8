/*
 * Counts of orders, items and unusual entries for one receiving batch, with its start and end
 * times as strings.
 */
namespace WmsCircle.DataPack.Receive;

public class ReceiveBatchStatistics
{
    public int Orders { get; set; }
    
    public int Items { get; set; }
    
    public int Unusual { get; set; }
    
    public string StartTime { get; set; }
    
    public string EndTime { get; set; }
    public string ConfirmRequestNo { get; set; }
}
