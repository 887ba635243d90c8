using Avalonia.Controls;
using Avalonia.Layout;

namespace WmsStationUI.Views.Common.UserControls;

/// <summary>
/// Items panel of the order lists: a vertical panel that creates only the visible items.
/// </summary>
public class VerticalStackPanelVirtualizing : VirtualizingStackPanel
{
    public VerticalStackPanelVirtualizing()
    {
        Orientation = Orientation.Vertical;
    }
}
