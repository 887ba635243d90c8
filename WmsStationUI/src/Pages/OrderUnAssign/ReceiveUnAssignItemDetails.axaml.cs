/*
 * Avalonia user control whose constructor only builds its markup-declared layout.
 */
using Avalonia.Controls;

namespace WmsStationUI.Pages.OrderUnAssign;

public partial class ReceiveUnAssignItemDetails : UserControl
{
    public ReceiveUnAssignItemDetails()
    {
        // Must run before any named child controls are used.
        InitializeComponent();
    }
}
