using WmsCherry.BaseControl;
using WmsStationUI.ViewModels.OrderUnAssign;

namespace WmsStationUI.Pages.OrderUnAssign;

public partial class DeliveryUnAssignItemDetails : UserControlBase<DeliveryUnAssignItemDetailsViewModel>
{
    public DeliveryUnAssignItemDetails()
    {
        // Loads the XAML tab; the request number is typed in its DeliveryUnAssignTabItemDetails.
        InitializeComponent();
    }
}
