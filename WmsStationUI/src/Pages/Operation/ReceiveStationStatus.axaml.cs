/*
 * Shows a station's status indicators (robot errors, pause, order-complete pause and maintenance)
 * and a picking panel that switches between a title and an order grid. The constructor gives the
 * view model a reference back to this control, subscribes handlers through MApp and marks the
 * status buttons as loading until data arrives. Heartbeats set the robot and maintenance colours
 * and clear the loading state. Pause messages set the pause colours and loading state. A
 * start-task message puts the title back in the panel, and picking statistics replace it with the
 * grid. Clicking a request-number cell sends a message to open that order.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Messaging;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.System;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Core;
using WmsStationUI.Pages.System;
using WmsStationUI.ViewModels.Operation;

namespace WmsStationUI.Pages.Operation;

public partial class ReceiveStationStatus :UserControl
{
    private TitleControl titleControl;

    public ReceiveStationStatus()
    {
        InitializeComponent();

        // The view model gets this control through Control, so it can reach the control's
        // elements.
        DataContext = new ReceiveStationStatusViewModel
        {
            Control = this
        };

        MApp.Register<Heartbeat>(this, HeartBeatToOperation);

        MApp.RegisterUI<OperationOrderPauseStatus>(this, OperationOrderPauseStatusToOperation);

        // These spinners stay on until the first heartbeat handler run clears them.
        StatusOrderCompletePauseButton.IsLoading = true;
        StatusPauseButton.IsLoading = true;
        StatusBotStatusButton.IsLoading = true;

        Loaded += (sender, e) => OnLoadedEvent();
        Unloaded += (s, e) => UnLoadEvent();

        MApp.Register<DeliveryPickingStatistics>(this, DeliveryPickingStatistics_handler);
        MApp.Register<StartTaskMessage>(this, StartTaskMessage_handler);
        MApp.Register<PauseStatus>(this,PauseStatus_handler);
        
        
        ShowTitleControl();
    }

    private void OperationOrderPauseStatusToOperation(UserControl recipient, OperationOrderPauseStatus message)
    {
        // A status of 0 shows Chartreuse, and any other value shows Green.
        if(message.OrderStatus == 0)
            StatusOrderCompletePauseButton.Background = Brushes.Chartreuse;
        else
            StatusOrderCompletePauseButton.Background = Brushes.Green;

        if(message.PauseStatus == 0)
            StatusPauseButton.Background = Brushes.Chartreuse;
        else
            StatusPauseButton.Background = Brushes.Green;
    }

    private void PauseStatus_handler(UserControl recipient, PauseStatus message)
    {
        // IsNotLoading of 0 turns both pause spinners on, and any non-zero value turns them off.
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
        // The maintenance indicator spins each time the control loads, until the next heartbeat
        // resets it.
        MaintenanceStatus.IsLoading = true;
    }

    private void ShowTitleControl()
    {
        // A new TitleControl is built on each call and replaces whatever the border holds,
        // including the grid.
        titleControl = new TitleControl()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
        };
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

    #region loadevent

    private void UnLoadEvent()
    {
    }

    #endregion

    private void DeliveryPickingStatistics_handler(UserControl recipient, DeliveryPickingStatistics message)
    {
        // Only the arrival of the message matters: its content is not read, and the grid goes back
        // into the shared border.
        OrderPickingStatusBorder.Child = OrderPickingStatusGrid;
        OrderPickingStatusGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
    }

    #region heartbeat

    private void HeartBeatToOperation(UserControl recipient, Heartbeat message)
    {
        // Post queues the control updates on the Avalonia UI thread, so the handler can be called
        // from any thread.
        Dispatcher.UIThread.Post(() =>
        {
            var errStatus = message.ErrStatus;

            // A null or empty error list shows Green with the plain label. With three errors the
            // button turns Chartreuse and reads the label followed by "(3)".
            if (message.ErrStatus != null && errStatus.Count > 0)
            {
                StatusBotStatusButton.Background = Brushes.Chartreuse;
                StatusBotStatusButton.Content = ResLanguage.BotStatus + $"({errStatus.Count})";
            }
            else
            {
                StatusBotStatusButton.Background = Brushes.Green;
                StatusBotStatusButton.Content = ResLanguage.BotStatus;
            }

            StatusOrderCompletePauseButton.IsLoading = false;
            StatusPauseButton.IsLoading = false;
            StatusBotStatusButton.IsLoading = false;

            UpdateMaintenanceStatus();
        });
    }

    private void UpdateMaintenanceStatus()
    {
        // The flag comes from the shared UApp.Heartbeat and not from the message passed to the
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

    #endregion

    private void DataGrid_OnSelectionDeliveryChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is not DataGrid dg)
        {
            return;
        }

        var selectedItem = dg.SelectedItem;
        var currentColumn = dg.CurrentColumn;

        // The order opens only when the clicked column's header text matches the localized
        // RequestNo string, so clicks in other columns do nothing.
        if (selectedItem != null && currentColumn != null &&
            currentColumn.Header.ToString().Equals(ResLanguage.RequestNo))
        {
            MApp.Send(new DeliveryPickingItemDesc((selectedItem as DeliveryPickingRequestNoStatistics).RequestNo,
                DeliveryArchiveType.DeliveryPicking));
            // Cleared, so the same row opens its order again on the next click.
            dg.SelectedItem = null;
        }
    }

    /// <summary>
    /// Defaults to 0 until SetCurrentStationGroup is called, and nothing else in this class changes
    /// it.
    /// </summary>
    private int _currentStationGroup;

    public int CurrentStationGroupID => _currentStationGroup;

    public void SetCurrentStationGroup(int stationGroup)
    {
        _currentStationGroup = stationGroup;
    }
}
