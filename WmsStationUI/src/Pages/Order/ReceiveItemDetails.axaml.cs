/*
 * Avalonia user control whose layout is defined in its XAML file.
 */
using Avalonia.Controls;

namespace  WmsStationUI.Pages.Order;

public partial class ReceiveItemDetails : UserControl
{
    public ReceiveItemDetails()
    {
        // Loads the XAML markup into this control.
        InitializeComponent();
    }
}
