namespace WmsStationUI.ViewModels.OrderUnAssign;

/// <summary>
/// Menu page "UnAssignReceiveItem": one tab whose ReceiveUnAssignTabItemDetails looks up a typed
/// request number.
/// </summary>
public class ReceiveUnAssignItemDetailsViewModel : ViewModelBase
{
}
