using WmsStationUI.Pages.Order;

namespace WmsStationUI.Pages.OrderUnAssign;

/// <summary>
/// The lines of one unassigned receive order: the receive order-lines control, under the name the
/// unassigned pages use.
/// </summary>
public class ReceiveUnAssignTabItemDetails : ReceiveTabItemDetails;
