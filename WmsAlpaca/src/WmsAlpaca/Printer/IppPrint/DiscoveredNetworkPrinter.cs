using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsCircle.Server;
using Zeroconf;

namespace WmsAlpaca.Printer.IppPrint;

/// <summary>
/// Finds IPP printers over mDNS and can also browse domains; each callback fires only if its
/// handler was registered.
/// </summary>
public class DiscoveredNetworkPrinter : IDiscoveredNetworkPrinter
{
    private OnFindNetworkPrinterHandler _findNetworkPrinterHandler;
    private OnBrowseDomainsNetworkHandler _browseDomainsNetworkHandler;
    private List<PrinterItem> _printerHosts;

    /// <summary>
    /// Printer Type: Network Link Domain Types
    /// </summary>
    /// <param name="networkHandler"></param>
    public void Register(OnBrowseDomainsNetworkHandler networkHandler)
    {
        _browseDomainsNetworkHandler = networkHandler;
        // Every overload resets the host list, so StartDiscovery has a list to clear even when
        // registered only for domains.
        _printerHosts = [];
    }


    /// <summary>
    /// Printer Type: Network Printer
    /// </summary>
    /// <param name="networkPrinterHandler"></param>
    public void Register(OnFindNetworkPrinterHandler networkPrinterHandler)
    {
        _findNetworkPrinterHandler = networkPrinterHandler;
        _printerHosts = [];
    }

    /// <summary>
    /// Printer Type: Network Printer + Domains
    /// </summary>
    /// <param name="networkPrinterHandler"></param>
    /// <param name="browseDomainsNetworkHandler"></param>
    public void Register(OnFindNetworkPrinterHandler networkPrinterHandler,
        OnBrowseDomainsNetworkHandler browseDomainsNetworkHandler)
    {
        _findNetworkPrinterHandler = networkPrinterHandler;
        _browseDomainsNetworkHandler = browseDomainsNetworkHandler;
        _printerHosts = [];
    }

    /// <summary>
    /// Start a scan
    /// </summary>
    public void StartDiscovery()
    {
        // 清空打印机列表
        _printerHosts.Clear();

        // Run the scan in the background
        Task.Run(() =>
        {
            // Neither task is awaited: both resolves run at once and this Task ends before they
            // finish.
            ZeroconfBrowseDomainsAsync();

            ZeroconfResolveAsync();
        });
    }


    private async Task ZeroconfResolveAsync()
    {
        if (_findNetworkPrinterHandler == null) return;

        // Zero scan time, two retries and a 2000 ms retry delay.
        var result =
            await ZeroconfResolver.ResolveAsync("_ipp._tcp.local.", TimeSpan.Zero, 2, 2000, null, default, null);
        // Each scan fills a list of its own, so a scan started meanwhile neither clears nor adds to it.
        var printerHosts = new List<PrinterItem>();

        foreach (var host in result)
        {
            var printerItem = new PrinterItem()
            {
                PrinterName = host.DisplayName,
                PrinterType = PrinterType.Network,
                Brand = host.DisplayName.Split(" ")[0]
            };
            foreach (var service in host.Services.Values)
            {
                // Port 0 leaves the bare address; otherwise address and port are joined as
                // "host:port".
                printerItem.PrinterIp = service.Port == 0 ? host.IPAddress : $"{host.IPAddress}:{service.Port}";
                foreach (var prop in service.Properties)
                {
                    foreach (var kv in prop)
                    {
                        // A key that repeats across property sets keeps its last value.
                        printerItem.PrinterInfo[kv.Key] = kv.Value;
                    }
                }

                break;// 由于只会有一组属性，直接退出循环
            }
            printerHosts.Add(printerItem);
        }
        _printerHosts = printerHosts;
        // Called once with the full list after all hosts are added.
        _findNetworkPrinterHandler?.Invoke(this, _printerHosts);
    }

    public void StopDiscovery()
    {
    }


    public List<PrinterItem> getAllPrinters()
    {
        return _printerHosts;
    }

    /// <summary>
    /// 发现域名服务器
    /// </summary>
    /// <returns></returns>
    private async Task ZeroconfBrowseDomainsAsync()
    {
        if (_browseDomainsNetworkHandler == null) return;

        var result =
            await ZeroconfResolver.BrowseDomainsAsync(TimeSpan.Zero, 2, 2000, null, default, null);


        _browseDomainsNetworkHandler?.Invoke(this, result);
    }
}
