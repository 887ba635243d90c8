/*
 * Checks what network and Bluetooth printer discovery hand to their registered handlers when the
 * hosts or devices are read from JSON files named by environment variables. Each test writes its
 * JSON to the instance's temp file and points a variable at it. It then starts a scan and awaits a
 * task or semaphore that the handler completes, with a ten-second limit. Dispose clears both
 * variables and deletes the file, so no later test reads leftover hosts or devices. The last test
 * checks that the print service keeps an earlier non-empty list when a later scan finds nothing.
 */
using WmsAlpaca.Printer;
using WmsAlpaca.Printer.Bluetooth;
using WmsAlpaca.Printer.IppPrint;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsCircle.Server;
using Xunit;

namespace WmsStation.Tests;

/// <summary>
/// Discovery reads the stand-ins' host and device files, named by environment variables, so these
/// tests run one after another in this class.
/// </summary>
public class PrinterDiscoveryTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own file. GetTempFileName
    /// creates it empty.
    /// </summary>
    private readonly string _file = Path.GetTempFileName();

    public void Dispose()
    {
        // Both variables are cleared, not only the one a test set, so whichever test runs next
        // starts with neither.
        Environment.SetEnvironmentVariable("WMS_STANDIN_ZEROCONF_HOSTS", null);
        Environment.SetEnvironmentVariable("WMS_STANDIN_BLE_DEVICES", null);
        File.Delete(_file);
    }

    private void Hosts(string json)
    {
        // The file is written before the variable names it, so a scan started afterwards reads the
        // complete JSON.
        File.WriteAllText(_file, json);
        Environment.SetEnvironmentVariable("WMS_STANDIN_ZEROCONF_HOSTS", _file);
    }

    /// <summary>
    /// Only the first two hosts advertise _ipp._tcp, so the third, with only _smb._tcp, is expected
    /// to be left out. The second has Port 0, which the network test expects to give an address
    /// with no port.
    /// </summary>
    private const string TwoPrinters = """
        [{"DisplayName":"Zebra ZD421","IPAddress":"127.0.0.2","Services":{"_ipp._tcp.local.":{"Port":631,"Properties":[{"ty":"Zebra ZD421","rp":"ipp/print"}]}}},
         {"DisplayName":"Brother QL","IPAddress":"127.0.0.3","Services":{"_ipp._tcp.local.":{"Port":0,"Properties":[]}}},
         {"DisplayName":"Nas","IPAddress":"127.0.0.4","Services":{"_smb._tcp.local.":{"Port":445,"Properties":[]}}}]
        """;

    private static async Task<List<PrinterItem>> Scan(IDiscoveredNetworkPrinter discovery)
    {
        // RunContinuationsAsynchronously keeps the test's continuation off the discovery
        // callback's thread. TrySetResult keeps the first list if the handler fires again.
        var found = new TaskCompletionSource<List<PrinterItem>>(TaskCreationOptions.RunContinuationsAsynchronously);
        discovery.Register((sender, list) => found.TrySetResult(list.ToList()));
        discovery.StartDiscovery();
        // WaitAsync throws TimeoutException after ten seconds, so a scan that never calls back
        // fails the test instead of hanging it.
        return await found.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task NetworkScanTurnsIppHostsIntoPrinters()
    {
        Hosts(TwoPrinters);

        var printers = await Scan(new DiscoveredNetworkPrinter());

        // Three hosts go in and two printers come out, in file order, once the SMB-only host is
        // dropped.
        Assert.Equal(2, printers.Count);
        var zebra = printers[0];
        Assert.Equal("Zebra ZD421", zebra.PrinterName);
        Assert.Equal("Zebra", zebra.Brand);
        Assert.Equal(PrinterType.Network, zebra.PrinterType);
        Assert.Equal("127.0.0.2:631", zebra.PrinterIp);
        // The TXT properties of the IPP service are carried into PrinterInfo by key.
        Assert.Equal("ipp/print", zebra.PrinterInfo["rp"]);
        Assert.Equal("127.0.0.3", printers[1].PrinterIp);
    }

    [Fact]
    public async Task BluetoothScanReportsEachDeviceThenTheBlankEndItem()
    {
        // The last twelve hex digits of this Id are what the test expects back as both Mac and
        // PrinterIp.
        File.WriteAllText(_file, """
            [{"Name":"Label BT","Id":"00000000-0000-0000-0000-001122aabbcc","Rssi":-61,"BondState":"Bonded","IsConnectable":true,"State":"Disconnected"}]
            """);
        Environment.SetEnvironmentVariable("WMS_STANDIN_BLE_DEVICES", _file);
        var reports = new List<(object Sender, PrinterItem Item)>();
        var ended = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var discovery = new DiscoveredBluetoothPrinter();
        // The handler is called once for each device and then once more with a null sender. That
        // last call marks the end and completes the task.
        discovery.Register((sender, item) =>
        {
            reports.Add((sender, item));
            if (sender == null) ended.TrySetResult();
        });

        discovery.StartDiscovery();
        await ended.Task.WaitAsync(TimeSpan.FromSeconds(10));

        // Two reports: the one device, then the end item, whose PrinterName is null.
        Assert.Equal(2, reports.Count);
        var printer = reports[0].Item;
        Assert.NotNull(reports[0].Sender);
        Assert.Equal("Label BT", printer.PrinterName);
        Assert.Equal(PrinterType.Bluetooth, printer.PrinterType);
        Assert.Equal("001122aabbcc", printer.Mac);
        Assert.Equal("001122aabbcc", printer.PrinterIp);
        // The integer Rssi of -61 arrives as the string "-61".
        Assert.Equal("-61", printer.Rssi);
        Assert.Equal("Bonded", printer.PrinterInfo["BondState"]);
        Assert.Null(reports[1].Item.PrinterName);
    }

    /// <summary>
    /// Overrides the local-printing members with empty bodies, so the service can be built with
    /// only the network discovery taking part.
    /// </summary>
    private class PrintService(IDiscoveredNetworkPrinter network)
        : AlpacaPrintService(network, new DiscoveredBluetoothPrinter())
    {
        public override List<string> GetLocalPrinterList() => [];
        public override void PrintBitmap(object bitmap, string printerName) { }
        public override void PrintPdf(string filePath, string printerName) { }
    }

    /// <summary>
    /// The real discovery, telling the test when a scan has been handed to the registered handler.
    /// </summary>
    private class SignallingDiscovery : IDiscoveredNetworkPrinter
    {
        private readonly DiscoveredNetworkPrinter _inner = new();
        /// <summary>
        /// Starts at zero, so each WaitAsync returns only after one scan's list has gone through
        /// the wrapped handler.
        /// </summary>
        public readonly SemaphoreSlim Scanned = new(0);
        public void Register(OnFindNetworkPrinterHandler handler) =>
            _inner.Register((sender, list) => { handler(sender, list); Scanned.Release(); });
        public void Register(OnBrowseDomainsNetworkHandler handler) => _inner.Register(handler);
        public void Register(OnFindNetworkPrinterHandler handler, OnBrowseDomainsNetworkHandler domains) =>
            throw new NotSupportedException();
        public void StartDiscovery() => _inner.StartDiscovery();
        public void StopDiscovery() => _inner.StopDiscovery();
        public List<PrinterItem> getAllPrinters() => _inner.getAllPrinters();
    }

    [Fact]
    public async Task PrintServiceKeepsTheLastNonEmptyNetworkList()
    {
        var network = new SignallingDiscovery();
        // The service has to register its handler when it is built, or Scanned is never released
        // and the waits below time out.
        var service = new PrintService(network);
        Hosts(TwoPrinters);
        network.StartDiscovery();
        Assert.True(await network.Scanned.WaitAsync(TimeSpan.FromSeconds(10)));

        // The second scan finds no hosts, so the handler is given an empty list.
        Hosts("[]");
        network.StartDiscovery();
        Assert.True(await network.Scanned.WaitAsync(TimeSpan.FromSeconds(10)));

        // The service still reports the first scan's two printers: an empty list doesn't replace
        // the one it keeps.
        Assert.Equal(["Zebra ZD421", "Brother QL"], service.GetNetworkPrinterList().Select(p => p.PrinterName));
    }
}
