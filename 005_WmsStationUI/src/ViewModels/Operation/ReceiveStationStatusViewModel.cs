using System.Collections.ObjectModel;
using System.Windows.Input;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;
using WmsCircle.DataPack.System;
using WmsCircle.Messaging;
using WmsServer.Core;
using WmsServer.Utils;

namespace WmsStationUI.ViewModels.Operation;

/// <summary>
/// Status tab of a receive station group: pending orders, the picking statistics and the
/// per-order grid, as the server reports them for the group.
/// </summary>
public partial class ReceiveStationStatusViewModel : ViewModelBase
{
    [ObservableProperty] private string? _stationInfo;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private int _pendingOrderCount;
    [ObservableProperty] private int _pendingItemCount;
    [ObservableProperty] private int _pendingProductCount;
    [ObservableProperty] private int _pendingQty;
    [ObservableProperty] private bool _startTaskIsLoading;
    [ObservableProperty] private IBrush _startTaskBackground = Brushes.Chartreuse;
    [ObservableProperty] private int _orderCount;
    [ObservableProperty] private int _productCount;
    [ObservableProperty] private int _itemCount;
    [ObservableProperty] private int _qty;
    [ObservableProperty] private int _pickedProductCount;
    [ObservableProperty] private int _pickedItemCount;
    [ObservableProperty] private int _pickedQty;
    [ObservableProperty] private double _dataGridHeight = 400;
    [ObservableProperty] private ObservableCollection<DeliveryPickingRequestNoStatistics> _requestNoStatistics = new();

    public ICommand PauseCommand { get; }
    public ICommand OrderCompletePauseCommand { get; }
    public ICommand StartTaskCommand { get; }

    private int _pauseStatus;
    private int _orderStatus;
    private bool _isOpen;

    public ReceiveStationStatusViewModel()
    {
        PauseCommand = new RelayCommand(() => SendOperationStatus(_pauseStatus == 0 ? 1 : 0, _orderStatus));
        OrderCompletePauseCommand = new RelayCommand(() => SendOperationStatus(_pauseStatus, _orderStatus == 0 ? 1 : 0));
        StartTaskCommand = new RelayCommand(StartTaskCommand_Handler);
    }

    public int StationGroupId { get; private set; }

    /// <summary>
    /// Listens for the group's statistics and asks for them. Called each time the screen loads.
    /// </summary>
    public void Open(int stationGroupId)
    {
        StationGroupId = stationGroupId;
        if (!_isOpen)
        {
            _isOpen = true;
            NApp.Register<DeliveryOperationStatisticsMessage>(this, DeliveryOperationStatisticsMessage_Handler);
            NApp.Register<ResultNavStatusMessage>(this, MessageType.EXECUTE_GROUP_RECEIVE_REQUEST, ResultNavStatusMessage_Handler);
            MApp.Register<Heartbeat>(this, (_, message) => Dispatcher.UIThread.Post(() => StationInfo = message.CurrentTime));
        }
        IsLoading = true;
        NApp.SendMessage(MessageType.DELIVERY_OPERATION_STATISTICS, new StationGroupIdRequest(StationGroupId));
    }

    /// <summary>
    /// Stops listening, so a screen that is not shown does not take another group's replies.
    /// </summary>
    public void Close()
    {
        _isOpen = false;
        NApp.UnRegister(this);
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    private void SendOperationStatus(int pauseStatus, int orderStatus)
    {
        MApp.Send(new PauseStatus(0));
        NApp.SendMessage(MessageType.DELIVERY_UPDATE_OPERATION_STATUS,
            new UpdateOperationStatus(StationGroupId) { Status = pauseStatus, OrderStatus = orderStatus });
    }

    private void StartTaskCommand_Handler()
    {
        StartTaskIsLoading = true;
        NApp.SendMessage(MessageType.EXECUTE_GROUP_RECEIVE_REQUEST, new StartOperationRequest(StationGroupId));
        MApp.Send(new StartTaskMessage());
    }

    private void ResultNavStatusMessage_Handler(object sender, ResultNavStatusMessage e)
    {
        StartTaskIsLoading = false;
        var result = e.GetData();
        if (result == null)
        {
            return;
        }
        if (result.Status == 1)
        {
            ToastUtils.ShowSuccess(result.Message);
        }
        else
        {
            ToastUtils.ShowWarning(result.Message);
        }
    }

    private void DeliveryOperationStatisticsMessage_Handler(object sender, DeliveryOperationStatisticsMessage e)
    {
        IsLoading = false;
        var statistics = e.GetData();
        if (statistics == null)
        {
            return;
        }
        if (statistics.UnAssignStatistics != null)
        {
            PendingOrderCount = statistics.UnAssignStatistics.Orders;
            PendingItemCount = statistics.UnAssignStatistics.Items;
            PendingProductCount = statistics.UnAssignStatistics.Products;
            PendingQty = statistics.UnAssignStatistics.Qty;
        }
        RequestNoStatistics = new ObservableCollection<DeliveryPickingRequestNoStatistics>(
            statistics.PickingRequestStatistics ?? new List<DeliveryPickingRequestNoStatistics>());
        if (statistics.PickingStatistics != null)
        {
            OrderCount = statistics.PickingStatistics.Orders;
            ProductCount = statistics.PickingStatistics.Products;
            ItemCount = statistics.PickingStatistics.Items;
            Qty = statistics.PickingStatistics.Qty;
            PickedProductCount = statistics.PickingStatistics.UnAssignProducts;
            PickedItemCount = statistics.PickingStatistics.UnAssignItems;
            PickedQty = statistics.PickingStatistics.UnAssignQty;
            if (RequestNoStatistics.Count > 0)
            {
                // The status page shows the grid again in place of the title.
                MApp.Send(statistics.PickingStatistics);
            }
        }
        StartTaskBackground = statistics.IsOperationRunning ? Brushes.Green : Brushes.Chartreuse;
        _pauseStatus = statistics.PauseStatus;
        _orderStatus = statistics.OrderStatus;
        MApp.Send(new PauseStatus(1));
        MApp.Send(new OperationOrderPauseStatus(_orderStatus, _pauseStatus));
    }
}
