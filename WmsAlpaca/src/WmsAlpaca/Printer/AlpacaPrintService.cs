using WmsCircle.Entity;
using WmsCircle.Server;

namespace WmsAlpaca.Printer;

/// <summary>
/// Keeps the latest non-empty network printer list reported by the discovery service; local
/// printing is left to subclasses.
/// </summary>
public abstract class AlpacaPrintService : IWmsPrintService
{
    private readonly IDiscoveredNetworkPrinter _discoveredNetworkPrinter;
    private readonly IDiscoveredBluetoothPrinter _discoveredBluetoothPrinter;
    private List<PrinterItem> _networkPrinterHosts;

    protected AlpacaPrintService(IDiscoveredNetworkPrinter discoveredNetworkPrinter,
        IDiscoveredBluetoothPrinter discoveredBluetoothPrinter)
    {
        _discoveredNetworkPrinter = discoveredNetworkPrinter;
        _discoveredBluetoothPrinter = discoveredBluetoothPrinter;

        // A scan that finds nothing keeps the previous list, so printers that went offline can
        // still show. A copy is kept, since the discovery clears its own list at the next scan.
        _discoveredNetworkPrinter.Register((sender, list) =>
        {
            if (list.Count > 0)
                _networkPrinterHosts = list.ToList();
        });
        // Starts empty so callers never get null before the first scan reports.
        _networkPrinterHosts = [];
    }

    public List<PrinterItem> GetNetworkPrinterList()
    {
        return _networkPrinterHosts;
    }

    public IDiscoveredNetworkPrinter GetDiscoveredNetworkPrinter()
    {
        return _discoveredNetworkPrinter;
    }

    public IDiscoveredBluetoothPrinter GetDiscoveredBluetoothPrinter()
    {
        return _discoveredBluetoothPrinter;
    }

    public abstract List<string> GetLocalPrinterList();
    public abstract void PrintBitmap(object bitmap, string printerName);
    public abstract void PrintPdf(string filePath, string printerName);
}
