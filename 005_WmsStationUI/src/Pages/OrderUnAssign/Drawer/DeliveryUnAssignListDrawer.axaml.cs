using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace WmsStationUI.Pages.OrderUnAssign.Drawer;

public partial class DeliveryUnAssignListDrawer : UserControl
{
    public DeliveryUnAssignListDrawer()
    {
        // Loads the axaml layout; its bindings resolve by name at runtime.
        InitializeComponent();
    }
}
