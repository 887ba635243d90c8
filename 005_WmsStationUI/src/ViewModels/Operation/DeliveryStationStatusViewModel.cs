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
/// Status tab of a delivery station group: pending orders, the picking statistics and the
/// per-order grid, as the server reports them for the group.
/// </summary>
public partial class DeliveryStationStatusViewModel : ViewModelBase
{
    [ObservableProperty] private string? _now;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private int _pendingOrderCount;
    [ObservableProperty] private int _pendingItemCount;
    [ObservableProperty] private int _pendingProductCount;
    [ObservableProperty] private int _pendingQty;
    [ObservableProperty] private bool _startTaskButtonIsLoading;
    [ObservableProperty] private IBrush _startTaskButtonBackgroundBrush = Brushes.Chartreuse;
    [ObservableProperty] private int _currentRequestNoCount;
    [ObservableProperty] private int _requireCount;
    [ObservableProperty] private int _currentRequestNoRequireCount;
    [ObservableProperty] private int _currentRequestNoCompletedCount;
    [ObservableProperty] private int _requireProductCount;
    [ObservableProperty] private int _currentRequestNoProductCount;
    [ObservableProperty] private int _currentRequestNoRequire;
    [ObservableProperty] private double _orderPickingStatusGridHeight = 400;
    [ObservableProperty] private ObservableCollection<DeliveryPickingRequestNoStatistics> _deliveryPickingStatistics = new();

    public ICommand BtnShowStatusPauseCommand { get; }
    public ICommand BtnOrderCompletePauseStatusCommand { get; }
    public ICommand BtnStartTaskCommand { get; }

    private int _pauseStatus;
    private int _orderStatus;
    private bool _isOpen;

    public DeliveryStationStatusViewModel()
    {
        BtnShowStatusPauseCommand = new RelayCommand(() => SendOperationStatus(_pauseStatus == 0 ? 1 : 0, _orderStatus));
        BtnOrderCompletePauseStatusCommand = new RelayCommand(() => SendOperationStatus(_pauseStatus, _orderStatus == 0 ? 1 : 0));
        BtnStartTaskCommand = new RelayCommand(BtnStartTaskCommand_Handler);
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
            NApp.Register<ResultNavStatusMessage>(this, ResultNavStatusMessage_Handler);
            MApp.Register<Heartbeat>(this, (_, message) => Dispatcher.UIThread.Post(() => Now = message.CurrentTime));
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

    private void BtnStartTaskCommand_Handler()
    {
        StartTaskButtonIsLoading = true;
        NApp.SendMessage(MessageType.DELIVERY_EXECUTE_ORDER_TASK_REQUEST, new StartOperationRequest(StationGroupId));
        MApp.Send(new StartTaskMessage());
    }

    private void ResultNavStatusMessage_Handler(object sender, ResultNavStatusMessage e)
    {
        StartTaskButtonIsLoading = false;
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
        DeliveryPickingStatistics = new ObservableCollection<DeliveryPickingRequestNoStatistics>(
            statistics.PickingRequestStatistics ?? new List<DeliveryPickingRequestNoStatistics>());
        if (statistics.PickingStatistics != null)
        {
            CurrentRequestNoCount = statistics.PickingStatistics.Orders;
            RequireCount = statistics.PickingStatistics.Products;
            CurrentRequestNoRequireCount = statistics.PickingStatistics.Items;
            CurrentRequestNoCompletedCount = statistics.PickingStatistics.Qty;
            RequireProductCount = statistics.PickingStatistics.UnAssignProducts;
            CurrentRequestNoProductCount = statistics.PickingStatistics.UnAssignItems;
            CurrentRequestNoRequire = statistics.PickingStatistics.UnAssignQty;
            if (DeliveryPickingStatistics.Count > 0)
            {
                // The status page shows the grid again in place of the title.
                MApp.Send(statistics.PickingStatistics);
            }
        }
        StartTaskButtonBackgroundBrush = statistics.IsOperationRunning ? Brushes.Green : Brushes.Chartreuse;
        _pauseStatus = statistics.PauseStatus;
        _orderStatus = statistics.OrderStatus;
        MApp.Send(new PauseStatus(1));
        MApp.Send(new OperationOrderPauseStatus(_orderStatus, _pauseStatus));
    }
}
