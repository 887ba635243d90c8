using Avalonia.Controls;

namespace WmsStationUI.Pages.System;

/// <summary>
/// Shown while the device has no network; the start-up checks follow when it returns.
/// </summary>
public partial class DeviceNoNetwork : UserControl
{
    public DeviceNoNetwork()
    {
        InitializeComponent();
    }
}
