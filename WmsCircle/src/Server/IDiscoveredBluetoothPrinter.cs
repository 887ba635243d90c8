/*
 * Bluetooth printer discovery contract: a registered handler receives a single PrinterItem per
 * call, and discovery is started and stopped explicitly.
 */
using WmsCircle.Entity;

namespace WmsCircle.Server
{
    public interface IDiscoveredBluetoothPrinter
    {
        void Register(OnFindBluetoothPrinterHandler handler);

        void StartDiscovery();

        void StopDiscovery();
    }
    public delegate void OnFindBluetoothPrinterHandler(object sender, PrinterItem e);

}
