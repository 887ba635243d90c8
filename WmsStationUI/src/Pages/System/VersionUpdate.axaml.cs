using Avalonia.Controls;

namespace WmsStationUI.Pages.System;

/// <summary>
/// Shown when a component of this client is older than the server expects.
/// </summary>
public partial class VersionUpdate : UserControl
{
    public VersionUpdate()
    {
        InitializeComponent();
    }
}
