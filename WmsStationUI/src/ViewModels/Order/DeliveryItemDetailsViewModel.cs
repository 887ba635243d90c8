namespace WmsStationUI.ViewModels.Order;

/// <summary>
/// View model of the DeliveryItem page; the details control in its tab keeps its own state.
/// </summary>
public class DeliveryItemDetailsViewModel : ViewModelBase
{
}
