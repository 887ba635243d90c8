namespace WmsStationUI.ViewModels.Order;

/// <summary>
/// Menu page "ReceiveItem": one tab whose ReceiveTabItemDetails looks up a typed request number.
/// </summary>
public class ReceiveItemDetailsViewModel : ViewModelBase
{
}
