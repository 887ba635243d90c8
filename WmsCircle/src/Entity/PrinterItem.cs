/*
 * Printer brand, type, name, network address, MAC and signal strength, plus extra info.
 */
using WmsCircle.Enums;

namespace WmsCircle.Entity;

public class PrinterItem
{
    public string Brand { get; set; }
    public PrinterType PrinterType { get; set; }
    public string PrinterName { get; set; }
    public string PrinterIp { get; set; }

    /// <summary>
    /// Starts as an empty dictionary, so entries can be added without a null check.
    /// </summary>
    public Dictionary<string, string> PrinterInfo { get; set; } = new Dictionary<string, string>();
    public string Mac { get; set; }
    public string Rssi { get; set; }
}
