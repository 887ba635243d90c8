namespace WmsStationUI.ViewModels.OrderUnAssign;

/// <summary>
/// Menu page "UnAssignDeliveryItem": one tab whose DeliveryUnAssignTabItemDetails looks up a typed
/// request number.
/// </summary>
public class DeliveryUnAssignItemDetailsViewModel : ViewModelBase
{
}
