/*
 * Turns Plugin.BLE scanning into PrinterItem reports for a single registered handler. The
 * constructor hooks the adapter's device-found and scan-timeout events. StartDiscovery and
 * StopDiscovery start and stop the adapter scan. Each found device is converted to a Bluetooth
 * PrinterItem and passed to the handler along with the device object. Register should come before
 * a scan starts, because events that arrive with no handler are dropped.
 */
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsCircle.Server;

namespace WmsAlpaca.Printer.Bluetooth;

public class DiscoveredBluetoothPrinter : IDiscoveredBluetoothPrinter
{
    private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
    private IBluetoothLE ble;
    private IAdapter adapter;
    OnFindBluetoothPrinterHandler _handler;

    /// <summary>
    /// If getting the Bluetooth instance or hooking its events throws, only the message is logged
    /// and construction still succeeds.
    /// </summary>
    public DiscoveredBluetoothPrinter()
    {
        try
        {
            ble = CrossBluetoothLE.Current;
            adapter = ble.Adapter;

            ble.StateChanged += BluetoothDeviceStateChanged_Handler;

            adapter.ScanTimeoutElapsed += AdapterOnScanTimeoutElapsed_handler;

            adapter.DeviceDiscovered += AdapterOnDeviceDiscovered_Handler;
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
        }
    }

    private void AdapterOnScanTimeoutElapsed_handler(object sender, EventArgs e)
    {
        // The end of a scan is reported as a call with a null device and a new, empty PrinterItem.
        _handler?.Invoke(null, new PrinterItem());
    }

    private void AdapterOnDeviceDiscovered_Handler(object sender, DeviceEventArgs e)
    {
        PrinterItem printerItem = new PrinterItem();
        printerItem.PrinterName = e.Device.Name;
        printerItem.PrinterType = PrinterType.Bluetooth;
        // The last dash-separated group of the device Guid fills both Mac and PrinterIp; an id
        // ending in -a1b2c3d4e5f6 gives a1b2c3d4e5f6 for each.
        var idGroups = e.Device.Id.ToString().Split("-");
        printerItem.Mac = idGroups[^1];
        printerItem.PrinterIp = idGroups[^1];
        printerItem.Rssi = e.Device.Rssi.ToString();
        printerItem.PrinterInfo.Add("BondState", e.Device.BondState.ToString());
        printerItem.PrinterInfo.Add("IsConnectable", e.Device.IsConnectable.ToString());
        printerItem.PrinterInfo.Add("Rssi", e.Device.Rssi.ToString());
        printerItem.PrinterInfo.Add("State", e.Device.State.ToString());

        _handler?.Invoke(e.Device, printerItem);
    }

    private void BluetoothDeviceStateChanged_Handler(object sender, BluetoothStateChangedArgs e)
    {
    }


    private async Task StartScanningDevicesAsync()
    {
        try
        {
            await adapter.StartScanningForDevicesAsync();
        }
        catch (Exception e)
        {
            Logger.Error("Failed to start scanning for devices: " + e.Message);
        }
    }

    private async Task StopScanningDevicesAsync()
    {
        await adapter.StopScanningForDevicesAsync();
    }

    /// <summary>
    /// Only one handler is kept, so a later call replaces the earlier one.
    /// </summary>
    public void Register(OnFindBluetoothPrinterHandler handler)
    {
        _handler = handler;
    }

    public void StartDiscovery()
    {
        StartScanningDevicesAsync();
    }

    public void StopDiscovery()
    {
        StopScanningDevicesAsync();
    }
}
