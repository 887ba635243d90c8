// Stand-in for a Bluetooth LE library (a device): a scan reports the devices listed in the JSON file
// named by the environment variable WMS_STANDIN_BLE_DEVICES (none when unset), then ends.
// File format: [{"Name":"P1","Id":"<guid>","Rssi":-60,"BondState":"Bonded","IsConnectable":true,"State":"Disconnected"}]
using System.Text.Json;
using System.Text.Json.Serialization;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new BluetoothLE();
    }

    internal class BluetoothLE : IBluetoothLE
    {
        public IAdapter Adapter { get; } = new Adapter();
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
    }

    internal class Adapter : IAdapter
    {
        public event EventHandler ScanTimeoutElapsed;
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        public Task StartScanningForDevicesAsync()
        {
            var path = Environment.GetEnvironmentVariable("WMS_STANDIN_BLE_DEVICES");
            if (!string.IsNullOrEmpty(path))
            {
                var devices = JsonSerializer.Deserialize<List<Device>>(File.ReadAllText(path),
                    new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } }) ?? [];
                foreach (var device in devices)
                {
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
                }
            }
            ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task StopScanningForDevicesAsync()
        {
            return Task.CompletedTask;
        }
    }

    internal class Device : IDevice
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public int Rssi { get; set; }
        public DeviceBondState BondState { get; set; }
        public bool IsConnectable { get; set; }
        public DeviceState State { get; set; }
    }
}

namespace Plugin.BLE.Abstractions
{
    public enum DeviceBondState
    {
        NotSupported,
        NotBonded,
        Bonding,
        Bonded
    }

    public enum DeviceState
    {
        Disconnected,
        Connecting,
        Connected,
        Limited
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        IAdapter Adapter { get; }
        event EventHandler<BluetoothStateChangedArgs> StateChanged;
    }

    public interface IAdapter
    {
        event EventHandler ScanTimeoutElapsed;
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        Task StartScanningForDevicesAsync();
        Task StopScanningForDevicesAsync();
    }

    public interface IDevice
    {
        string Name { get; }
        Guid Id { get; }
        int Rssi { get; }
        DeviceBondState BondState { get; }
        bool IsConnectable { get; }
        DeviceState State { get; }
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class BluetoothStateChangedArgs : System.EventArgs
    {
    }
}
