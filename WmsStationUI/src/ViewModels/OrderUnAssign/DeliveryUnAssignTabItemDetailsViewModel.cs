using WmsCircle.DataPack.Delivery;
using WmsStationUI.ViewModels.Order;

namespace WmsStationUI.ViewModels.OrderUnAssign;

/// <summary>
/// The lines of one delivery order, shown by DeliveryUnAssignTabItemDetails.
/// </summary>
public class DeliveryUnAssignTabItemDetailsViewModel : OrderLinesViewModel<DeliveryItem, DeliveryItemMessage>;
