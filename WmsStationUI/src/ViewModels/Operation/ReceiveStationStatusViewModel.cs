/*
 * Feeds the receive status tab from the shared station-status base. The base handles the group's
 * statistics reply and calls ShowPicking, ShowRunning, ShowClock and ShowStartTaskLoading; this
 * class stores what they receive under the names the receive page binds. Starting goes through the
 * base's StartTask with EXECUTE_GROUP_RECEIVE_REQUEST, whose reply turns the spinner off. The two
 * pause commands toggle the states held from the last statistics reply.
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
/// Status tab of a receive station group: pending orders, the picking statistics and the
/// per-order grid, as the server reports them for the group.
/// </summary>
public partial class ReceiveStationStatusViewModel : StationStatusViewModel
{
    [ObservableProperty] private string? _now;
    [ObservableProperty] private bool _startTaskIsLoading;
    [ObservableProperty] private IBrush _startTaskBackground = Brushes.Chartreuse;
    [ObservableProperty] private int _orderCount;
    [ObservableProperty] private int _productCount;
    [ObservableProperty] private int _itemCount;
    [ObservableProperty] private int _qty;
    [ObservableProperty] private int _remainingProductCount;
    [ObservableProperty] private int _remainingItemCount;
    [ObservableProperty] private int _remainingQty;
    [ObservableProperty] private double _dataGridHeight = 400;
    [ObservableProperty] private ObservableCollection<DeliveryPickingRequestNoStatistics> _requestNoStatistics = new();

    public ICommand PauseCommand { get; }
    public ICommand OrderCompletePauseCommand { get; }
    public ICommand StartTaskCommand { get; }

    /// <summary>
    /// The base sends this request type to start the task and registers its navigation status reply
    /// handler under it.
    /// </summary>
    public ReceiveStationStatusViewModel() : base(MessageType.EXECUTE_GROUP_RECEIVE_REQUEST)
    {
        PauseCommand = new RelayCommand(TogglePause);
        OrderCompletePauseCommand = new RelayCommand(ToggleOrderPause);
        StartTaskCommand = new RelayCommand(StartTask);
    }

    protected override void ShowClock(string time) => Now = time;

    protected override void ShowStartTaskLoading(bool isLoading) => StartTaskIsLoading = isLoading;

    /// <summary>
    /// Green while the last statistics reply reports the operation running, Chartreuse otherwise.
    /// </summary>
    protected override void ShowRunning(bool isOperationRunning) =>
        StartTaskBackground = isOperationRunning ? Brushes.Green : Brushes.Chartreuse;

    protected override bool ShowPicking(List<DeliveryPickingRequestNoStatistics> orders, DeliveryPickingStatistics picking)
    {
        // Replaced by a new collection on each reply rather than being refilled.
        RequestNoStatistics = new ObservableCollection<DeliveryPickingRequestNoStatistics>(orders);
        // A null picking keeps the counters from the previous reply.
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
        // True only when the grid has orders; the base forwards the picking statistics to the page
        // only then.
        return RequestNoStatistics.Count > 0;
    }
}
