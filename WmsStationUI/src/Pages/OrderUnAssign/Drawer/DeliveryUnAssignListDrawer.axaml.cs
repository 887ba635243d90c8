using Avalonia.Controls;

namespace WmsStationUI.Pages.OrderUnAssign.Drawer;

public partial class DeliveryUnAssignListDrawer : UserControl
{
    public DeliveryUnAssignListDrawer()
    {
        // Loads the axaml layout; its bindings are compiled against the drawer view model.
        InitializeComponent();
    }
}
