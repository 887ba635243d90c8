/*
 * Code-behind for an Avalonia user control whose constructor loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace WmsStationUI.Pages.Order.Drawer;

public partial class ReceiveListDrawer : UserControl
{
    public ReceiveListDrawer()
    {
        InitializeComponent();
    }
}
