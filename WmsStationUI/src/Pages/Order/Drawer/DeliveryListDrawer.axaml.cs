/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace WmsStationUI.Pages.Order.Drawer;

public partial class DeliveryListDrawer : UserControl
{
    public DeliveryListDrawer()
    {
        // Builds the child controls from the paired .axaml markup.
        InitializeComponent();
    }
}
