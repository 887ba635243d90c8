/*
 * Feeds the delivery status tab from the shared station-status base. The base handles the group's
 * statistics reply and calls ShowPicking, ShowRunning, ShowClock and ShowStartTaskLoading; this
 * class writes what they receive into the properties the page binds. The start button goes through
 * the base's StartTask with DELIVERY_EXECUTE_ORDER_TASK_REQUEST, and the reply to it turns the
 * spinner off. The two pause buttons toggle the pause and order-complete states that the last
 * statistics reply held.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;

namespace WmsStationUI.ViewModels.Operation;

/// <summary>
/// Status tab of a delivery station group: pending orders, the picking statistics and the
/// per-order grid, as the server reports them for the group.
/// </summary>
public partial class DeliveryStationStatusViewModel : StationStatusViewModel
{
    [ObservableProperty] private string? _now;
    [ObservableProperty] private bool _startTaskButtonIsLoading;
    [ObservableProperty] private IBrush _startTaskButtonBackgroundBrush = Brushes.Chartreuse;
    [ObservableProperty] private int _orderCount;
    [ObservableProperty] private int _productCount;
    [ObservableProperty] private int _itemCount;
    [ObservableProperty] private int _qty;
    [ObservableProperty] private int _remainingProductCount;
    [ObservableProperty] private int _remainingItemCount;
    [ObservableProperty] private int _remainingQty;
    [ObservableProperty] private double _orderPickingStatusGridHeight = 400;
    [ObservableProperty] private ObservableCollection<DeliveryPickingRequestNoStatistics> _requestNoStatistics = new();

    public ICommand BtnShowStatusPauseCommand { get; }
    public ICommand BtnOrderCompletePauseStatusCommand { get; }
    public ICommand BtnStartTaskCommand { get; }

    /// <summary>
    /// The base sends this request type to start the task and also registers its navigation status
    /// reply handler under it.
    /// </summary>
    public DeliveryStationStatusViewModel() : base(MessageType.DELIVERY_EXECUTE_ORDER_TASK_REQUEST)
    {
        BtnShowStatusPauseCommand = new RelayCommand(TogglePause);
        BtnOrderCompletePauseStatusCommand = new RelayCommand(ToggleOrderPause);
        BtnStartTaskCommand = new RelayCommand(StartTask);
    }

    protected override void ShowClock(string time) => Now = time;

    protected override void ShowStartTaskLoading(bool isLoading) => StartTaskButtonIsLoading = isLoading;

    /// <summary>
    /// Green while the last statistics reply reports the group's operation running, Chartreuse
    /// otherwise.
    /// </summary>
    protected override void ShowRunning(bool isOperationRunning) =>
        StartTaskButtonBackgroundBrush = isOperationRunning ? Brushes.Green : Brushes.Chartreuse;

    protected override bool ShowPicking(List<DeliveryPickingRequestNoStatistics> orders, DeliveryPickingStatistics picking)
    {
        // The grid gets a new collection on each reply instead of being cleared and refilled.
        RequestNoStatistics = new ObservableCollection<DeliveryPickingRequestNoStatistics>(orders);
        // A null picking leaves all seven counters at the values of the previous reply.
        if (picking != null)
        {
            OrderCount = picking.Orders;
            ProductCount = picking.Products;
            ItemCount = picking.Items;
            Qty = picking.Qty;
            RemainingProductCount = picking.UnAssignProducts;
            RemainingItemCount = picking.UnAssignItems;
            RemainingQty = picking.UnAssignQty;
        }
        // The base forwards the picking statistics to the page only when this is true, so an empty
        // order list returns false and nothing is forwarded.
        return RequestNoStatistics.Count > 0;
    }
}
