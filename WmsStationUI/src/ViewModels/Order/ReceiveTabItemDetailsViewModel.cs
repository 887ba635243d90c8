using WmsCircle.DataPack.Receive;

namespace WmsStationUI.ViewModels.Order;

/// <summary>
/// The lines of one receive order, shown by ReceiveTabItemDetails and ReceiveUnAssignTabItemDetails.
/// </summary>
public class ReceiveTabItemDetailsViewModel : OrderLinesViewModel<ReceiveItem, ReceiveItemMessage>;
