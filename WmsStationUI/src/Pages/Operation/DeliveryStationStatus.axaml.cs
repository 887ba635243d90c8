/*
 * Shows the live status of a delivery picking station and reacts to messenger traffic registered
 * in the constructor. Heartbeats set the robot status button's colour and error count, the
 * maintenance indicator, and clear the startup loading spinners. Pause messages recolour and
 * toggle the order-pause buttons. OrderPickingStatusBorder switches between a title banner (at
 * startup and on StartTaskMessage) and the statistics grid (on DeliveryPickingStatistics).
 * Clicking a request number in the grid sends a message to open that order's unpicked items.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Ursa.Controls;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.System;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Core;
using WmsStationUI.Pages.System;
using WmsStationUI.ViewModels.Operation;
using WmsStationUI.ViewModels.System;

namespace WmsStationUI.Pages.Operation;

public partial class DeliveryStationStatus : UserControl
{
    /// <summary>
    /// Holds the most recently built title banner; it is replaced by a new instance on each
    /// ShowTitleControl call.
    /// </summary>
    private TitleControl titleControl;

    // 本拣选工作站拣选单的状态所属的站台组
    private int _currentStationGroup;

    public DeliveryStationStatus()
    {
        InitializeComponent();

        // The view model gets a back-reference to this control through its Control property.
        DataContext = new DeliveryStationStatusViewModel() { Control = this };
        // 客户端启动后需要定时接受系统发送过来的心跳包
        MApp.Register<Heartbeat>(this, HeartBeatToOperation);
        // 订单挂起和任务挂起的消息
        MApp.RegisterUI<OperationOrderPauseStatus>(this, OperationOrderPauseStatusToOperation);
        // 获取订单状态信息
        StatusOrderCompletePauseButton.IsLoading = true;  // 默认启动时订单状态信息未返回
        StatusPauseButton.IsLoading = true;  // 默认启动时订单状态信息未返回
        StatusBotStatusButton.IsLoading = true;  // 默认启动时订单状态信息未返回

        // The maintenance spinner turns on at load and turns off only when a heartbeat reaches
        // UpdateMaintenanceStatus.
        Loaded += (sender, e) => OnLoadedEvent();
        Unloaded += (sender, args) => UnLoadEvent();

        MApp.Register<DeliveryPickingStatistics>(this, DeliveryPickingStatistics_handler);
        MApp.Register<StartTaskMessage>(this, StartTaskMessage_handler);
        MApp.Register<PauseStatus>(this, PauseStatus_handler);

        // The border starts with the title banner until a DeliveryPickingStatistics message swaps
        // in the grid.
        ShowTitleControl();
    }

    // 批量将订单挂起或者订单完成挂起显示
    private void OperationOrderPauseStatusToOperation(UserControl recipient, OperationOrderPauseStatus message)
    {
        // A value of zero gives Chartreuse and any other value gives Green; PauseStatus sets the
        // second button the same way, independently.
        if (message.OrderStatus == 0)   // 启动还是停止
        {
            StatusOrderCompletePauseButton.Background = Brushes.Chartreuse;
        }
        else
        {
            StatusOrderCompletePauseButton.Background = Brushes.Green;
        }
        if (message.PauseStatus == 0)  // 启动
        {
            StatusPauseButton.Background = Brushes.Chartreuse;
        }
        else
        {
            StatusPauseButton.Background = Brushes.Green;
        }
    }
    private void PauseStatus_handler(UserControl recipient, PauseStatus message)
    {
        // An IsNotLoading value of zero turns the spinners on for both pause buttons, and any
        // other value turns them off; the robot status button is left unchanged.
        if (message.IsNotLoading == 0)
        {
            StatusPauseButton.IsLoading = true;
            StatusOrderCompletePauseButton.IsLoading = true;
        }
        else
        {
            StatusPauseButton.IsLoading = false;
            StatusOrderCompletePauseButton.IsLoading = false;
        }
        
    }

    private void OnLoadedEvent()
    {
        
        MaintenanceStatus.IsLoading = true; // 是否维护模式
    }

    private void ShowTitleControl()
    {
        // The banner is rebuilt with its text and styling each time rather than reused.
        titleControl = new TitleControl();
        titleControl.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
        titleControl.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch;
        titleControl.UpdateTextRow1(ResLanguage.DeliveryStationStatusTitle1);
        titleControl.UpdateTextRow2(ResLanguage.DeliveryStationStatusTitle2);
        titleControl.TextBlockRow1.FontSize = 20;
        titleControl.TextBlockRow1.Foreground = Brushes.Chartreuse;
        titleControl.TextBlockRow2.FontSize = 20;
        titleControl.TextBlockRow2.Foreground = Brushes.Chartreuse;
        OrderPickingStatusBorder.Child = titleControl;
    }

    private void StartTaskMessage_handler(UserControl recipient, StartTaskMessage message)
    {
        ShowTitleControl();
    }

    private void UnLoadEvent()
    {
    }

    /// <summary>
    /// 显示拣选单和拣选单过滤按钮
    /// </summary>
    private void DeliveryPickingStatistics_handler(UserControl recipient, DeliveryPickingStatistics message)
    {
        // Setting the grid as the child detaches the title banner; the same grid instance is
        // reused on every statistics message.
        OrderPickingStatusBorder.Child = OrderPickingStatusGrid;
        OrderPickingStatusGrid.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
    }

    private void HeartBeatToOperation(UserControl recipient, Heartbeat message)
    {
        // The update is posted to the UI thread because it changes control properties.
        Dispatcher.UIThread.Post(() =>
        {
            //  update IconButton's content text and IconButton's backgroud color.
            if (message.ErrStatus != null && message.ErrStatus.Count > 0)
            {
                StatusBotStatusButton.Background = Brushes.Chartreuse;
                StatusBotStatusButton.Content = $"{ResLanguage.BotStatus}({message.ErrStatus.Count})";
            }
            else
            {
                StatusBotStatusButton.Background = Brushes.Green;
                StatusBotStatusButton.Content = $"{ResLanguage.BotStatus}";
            }

            // Any heartbeat ends the loading state set in the constructor, whether or not a
            // PauseStatus message has arrived.
            StatusOrderCompletePauseButton.IsLoading = false;
            StatusPauseButton.IsLoading = false;
            StatusBotStatusButton.IsLoading = false;

            UpdateMaintenanceStatus();
        });
    }

    private void UpdateMaintenanceStatus()
    {
        // The flag comes from the shared UApp.Heartbeat, not from the message passed to the
        // heartbeat handler.
        if (UApp.Heartbeat.Maintenance)
        {
            MaintenanceStatus.Background = Brushes.Red;
        }
        else
        {
            MaintenanceStatus.Background = Brushes.Green;
        }

        MaintenanceStatus.IsLoading = false;
    }

    private void DataGrid_OnSelectionDeliveryChanged(object? sender, SelectionChangedEventArgs e)
    {
        // 类型转换
        var datagrid = sender as DataGrid;
        // Selection changes from any sender other than a DataGrid are ignored.
        if (datagrid == null)
        {
            return;
        }

        // 获取点击的行
        var selectedItem = datagrid.SelectedItem;
        // 获取点击的列
        var selectedColumn = datagrid.CurrentColumn;

        // 检查表格的行、列是否存在以及点击的列的内容是否为SKU
        if (selectedItem != null && selectedColumn != null &&
            selectedColumn.Header.ToString().Equals(ResLanguage.RequestNo))
        {
            // Only a click in the column whose header text equals ResLanguage.RequestNo gets here;
            // the row's RequestNo is sent with DeliveryArchiveType.UnPicking.
            MApp.Send(new DeliveryPickingItemDesc(
                (selectedItem as DeliveryPickingRequestNoStatistics)!.RequestNo,
                DeliveryArchiveType.UnPicking));
            // Cleared, so the same row opens its order again on the next click.
            datagrid.SelectedItem = null;
        }
    }

    /// <summary>
    /// The group is only stored and exposed here; nothing else in this class reads it.
    /// </summary>
    public int CurrentStationGroupID => _currentStationGroup;
    public void SetCurrentStationGroup(int stationGroup)
    {
        _currentStationGroup = stationGroup;
    }
}
