using Avalonia.Controls;

namespace WmsStationUI.Pages.Order;

/// <summary>
/// One tab with the details of the order whose number is typed in it.
/// </summary>
public partial class DeliveryItemDetails : UserControl
{
    public DeliveryItemDetails()
    {
        InitializeComponent();
    }
}
