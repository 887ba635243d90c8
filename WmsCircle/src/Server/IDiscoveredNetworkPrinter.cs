/*
 * Network printer discovery contract with two callback kinds: one receives found printers as a
 * list, the other a lookup of browse domains keyed by string. The third Register overload takes
 * both handlers at once, and getAllPrinters returns the printers as a list.
 */
using System.Collections.Generic;
using System.Linq;
using WmsCircle.Entity;

namespace WmsCircle.Server
{
    public interface IDiscoveredNetworkPrinter
    {
        void Register(OnFindNetworkPrinterHandler networkPrinterHandler);
        
        void Register(OnBrowseDomainsNetworkHandler networkHandler);

        void Register(OnFindNetworkPrinterHandler networkPrinterHandler, OnBrowseDomainsNetworkHandler browseDomainsNetworkHandler);
        
        void StartDiscovery();

        void StopDiscovery();

        List<PrinterItem> getAllPrinters();
    }
    public delegate void OnBrowseDomainsNetworkHandler(object sender, ILookup<string, string> e);

    public delegate void OnFindNetworkPrinterHandler(object sender, List<PrinterItem> e);
}
