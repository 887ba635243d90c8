using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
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
/// What the delivery and receive status tabs share: pending orders, pause state, starting the task
/// with <see cref="_startTaskType"/>, and the statistics the server reports for the group. Each tab
/// shows the clock, the start spinner and the picking statistics under the names its page binds.
/// </summary>
public abstract partial class StationStatusViewModel : ViewModelBase
{
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private int _pendingOrderCount;
    [ObservableProperty] private int _pendingItemCount;
    [ObservableProperty] private int _pendingProductCount;
    [ObservableProperty] private int _pendingQty;

    private readonly MessageType _startTaskType;
    private int _pauseStatus;
    private int _orderStatus;
    private bool _isOpen;

    protected StationStatusViewModel(MessageType startTaskType)
    {
        _startTaskType = startTaskType;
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
            NApp.Register<ResultNavStatusMessage>(this, _startTaskType, ResultNavStatusMessage_Handler);
            MApp.Register<Heartbeat>(this, (_, message) => Dispatcher.UIThread.Post(() => ShowClock(message.CurrentTime)));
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

    protected void TogglePause() =>
        PickCommonOperationViewModel.SendOperationStatus(StationGroupId, _pauseStatus == 0 ? 1 : 0, _orderStatus);

    protected void ToggleOrderPause() =>
        PickCommonOperationViewModel.SendOperationStatus(StationGroupId, _pauseStatus, _orderStatus == 0 ? 1 : 0);

    protected void StartTask()
    {
        ShowStartTaskLoading(true);
        NApp.SendMessage(_startTaskType, new StartOperationRequest(StationGroupId));
        MApp.Send(new StartTaskMessage());
    }

    protected abstract void ShowClock(string time);

    protected abstract void ShowStartTaskLoading(bool isLoading);

    /// <summary>
    /// Shows the per-order grid and the picking counters; true when the grid has orders.
    /// </summary>
    protected abstract bool ShowPicking(List<DeliveryPickingRequestNoStatistics> orders, DeliveryPickingStatistics picking);

    protected abstract void ShowRunning(bool isOperationRunning);

    private void ResultNavStatusMessage_Handler(object sender, ResultNavStatusMessage e)
    {
        ShowStartTaskLoading(false);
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
        var hasOrders = ShowPicking(statistics.PickingRequestStatistics ?? new List<DeliveryPickingRequestNoStatistics>(),
            statistics.PickingStatistics);
        if (statistics.PickingStatistics != null && hasOrders)
        {
            // The status page shows the grid again in place of the title.
            MApp.Send(statistics.PickingStatistics);
        }
        ShowRunning(statistics.IsOperationRunning);
        _pauseStatus = statistics.PauseStatus;
        _orderStatus = statistics.OrderStatus;
        MApp.Send(new PauseStatus(1));
        MApp.Send(new OperationOrderPauseStatus(_orderStatus, _pauseStatus));
    }
}
