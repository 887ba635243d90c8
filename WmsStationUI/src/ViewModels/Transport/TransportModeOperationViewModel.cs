/*
 * Runs a transport-mode page where the operator picks a pod, a station and a bot from button
 * panels, then sends a transport order built from those three picks. Showing the page registers
 * three message handlers, requests the station list and transport status once, and starts a
 * 1.5-second timer that keeps re-requesting the status. Each status reply rebuilds the pod and bot
 * panels only when their contents differ from the existing buttons' tags. Pods and bots tied to a
 * running task turn red, and the current pick stays green. Clicking a button records its id, an
 * order reply carrying task parameters clears every pick, and unloading stops the timer and
 * unregisters the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Ursa.Controls;
using WmsCircle.Config;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Bot;
using WmsCircle.DataPack.TransportMode;
using WmsCircle.Entity;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.Pages.Base;
using WmsStationUI.Pages.Transport;

namespace WmsStationUI.ViewModels.Transport;

public partial class TransportModeOperationViewModel : BaseUIViewModel<TransportModeOperation>
{
    /// <summary>
    /// Starts as true in InitializeData and becomes false once any status reply carries a pod list,
    /// even an unchanged one.
    /// </summary>
    [ObservableProperty] private bool? _isLoadingOperation;

    /// <summary>
    /// Set from SystemConfig.GroupId when the view model is constructed.
    /// </summary>
    [ObservableProperty] private int? _stationGroupId;

    /// <summary>
    /// Static, so one reference is shared by every instance of this view model; each OnLoaded
    /// assigns a new timer, and OnUnLoaded stops and disposes whichever one is stored at that
    /// moment.
    /// </summary>
    private static Timer _callRequestOperationTimer;

    /// <summary>
    /// Updated only when a status reply reports exactly one bot and that bot's button is not red.
    /// </summary>
    [ObservableProperty] private int? _botCurrentXPos;
    [ObservableProperty] private int? _botCurrentYPos;
    /// <summary>
    /// A pick counts as missing when it is null or not above zero; IconButtonOnClick sets these,
    /// and an order reply with TaskParams clears them.
    /// </summary>
    [ObservableProperty] private int? _selectPodId;
    [ObservableProperty] private int? _selectStationId;
    [ObservableProperty] private int? _selectStationGroupId;
    [ObservableProperty] private int? _selectBotId;
    public ICommand StartTransportModeCommand { get; set; }

    private void InitializeEvent()
    {
        // Registered with this instance as recipient, which is the same instance OnUnLoaded passes
        // to NApp.UnRegister.
        NApp.Register<StationMessage>(this, StationMessage_Handler);
        NApp.Register<TransportModeStationStatusMessage>(this, TransportModeStationStatusMessage_Handler);
        NApp.Register<TransportOrderTordatraMessage>(this, TransportOrderTordatraMessage_Handler);
        // 定时器，每隔1.5秒执行
        _callRequestOperationTimer =
            new Timer(Timer_RequestOperation, null, 1500, 1500);
    }

    /// <summary>
    /// Handles the reply to the order sent by StartTransportModeCommand_Handler; a reply whose
    /// TaskParams is null is ignored entirely.
    /// </summary>
    private void TransportOrderTordatraMessage_Handler(object sender, TransportOrderTordatraMessage e)
    {
        var reply = e.GetData();

        if (reply.TaskParams != null)
        {
            if (reply.TaskParams.TryGetValue("result", out var result))
            {
                // The comparison is exact and case-sensitive, so a value of "True" is reported as
                // a failure.
                if (result.Equals("true"))
                {
                    ToastUtils.ShowSuccess("Transport Order Received Success");
                }
                else
                {
                    if (reply.TaskParams.TryGetValue("message",
                            out var message))
                    {
                        // A failure shows the server's "message" entry when one is present, else a
                        // generic error.
                        ToastUtils.ShowError(message);
                    }
                    else
                    {
                        ToastUtils.ShowError("Transport Order Received Failed");
                    }
                }

                SelectPodId = null;
                SelectStationId = null;
                SelectBotId = null;
                SelectStationGroupId = null;
            }
            else
            {
                ToastUtils.ShowError("Transport Order Received Failed");
            }


            // Whatever the outcome, the selection is cleared once a reply with TaskParams arrives,
            // so every order starts from a fresh pick, and the green buttons turn dark gray again.
            SelectPodId = null;
            SelectStationId = null;
            SelectBotId = null;
            SelectStationGroupId = null;
            // Only green buttons are reset, so red buttons marking pods and bots with running
            // tasks keep their colour.
            foreach (var child in Control.PodListPanel.Children.Concat(Control.StationListPanel.Children).Concat(Control.BotListPanel.Children))
                if (child is IconButton b && b.Background!.Equals(Brushes.Green))
                    b.Background = Brushes.DarkGray;
        }
    }

    /// <summary>
    /// Checks run in order pod, station, bot, and the first missing pick shows a warning and
    /// returns without sending anything.
    /// </summary>
    private void StartTransportModeCommand_Handler()
    {
        if (SelectPodId == null || SelectPodId <= 0)
        {
            ToastUtils.ShowWarning("Please select a pod first");
            return;
        }

        if (SelectStationId == null || SelectStationId <= 0)
        {
            ToastUtils.ShowWarning("Please select a station first");
            return;
        }

        if (SelectBotId == null || SelectBotId <= 0)
        {
            ToastUtils.ShowWarning("Please select a bot first");
            return;
        }

        // SelectStationGroupId is not part of the order. Each send gets a fresh GUID as its name,
        // so pressing twice produces two distinct orders.
        var transportOrderTordatra = new TransportOrderTordatra
        {
            PodId = SelectPodId.Value,
            StationId = SelectStationId.Value,
            BotId = SelectBotId.Value,
            TaskParams = new Dictionary<string, string>(),
            OrderName = Guid.NewGuid().ToString()
        };
        // The outcome comes back through TransportOrderTordatraMessage_Handler.
        NApp.SendMessage(MessageType.TRANSPORT_MODE_TASK, transportOrderTordatra);
    }

    private void StationMessage_Handler(object sender, StationMessage e)
    {
        // Stations in this device's own group (SystemConfig.GroupId) are dropped, so only other
        // groups' stations can be picked; null data leaves the panel untouched.
        var stations = e.GetData()?.Where(p => p.StationGroupId != SystemConfig.GroupId).ToList();
        if (stations != null)
            foreach (var station in stations)
            {
                // Labels read "group#station", e.g. group 2 station 5 gives "2#5". Buttons are
                // appended here, and only OnLoaded clears the panel.
                var iconButton = CreateIconButton($"{station.StationGroupId}#{station.StationID}", "Station");
                iconButton.Tag = station;
                // 添加到布局中
                Control.StationListPanel.Children.Add(iconButton);
            }
    }


    /// <summary>
    /// Runs on a thread-pool thread from System.Threading.Timer and ignores its state argument; the
    /// reply is handled by TransportModeStationStatusMessage_Handler.
    /// </summary>
    private void Timer_RequestOperation(object? state)
    {
        //获取站点组ID
        NApp.SendMessage(MessageType.TRANSPORT_MODE_STATUS, new StationGroupIdRequest());
    }

    /// <summary>
    /// Each button is 192 by 192 with a 96 by 96 icon below its text, and every button is wired to
    /// IconButtonOnClick.
    /// </summary>
    private IconButton CreateIconButton(string content, string resourceIcon)
    {
        var iconButton = new IconButton
        {
            Margin = new Thickness(10, 0, 0, 0),
            Content = content,
            FontSize = 36,
            Width = 192,
            Height = 192,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            IconPlacement = Ursa.Common.Position.Bottom,
            IsLoading = false
        };

        iconButton.Click += IconButtonOnClick;
        // 设定图标
        var pathIcon = new PathIcon
        {
            Width = 96,
            Height = 96
        };
        // If the resource key is missing or the value is not a StreamGeometry, the icon is left
        // without geometry.
        if (Application.Current.Resources.TryGetResource(resourceIcon, null, out var value))
            pathIcon.Data = value as StreamGeometry;

        // 添加到布局中
        iconButton.Icon = pathIcon;
        return iconButton;
    }

    private void IconButtonOnClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // Click事件
        //选择出入库点
        var iconButton = sender as IconButton;
        // Red buttons belong to busy pods or bots, so clicks on them are ignored. Current-task
        // buttons are always red and never reach the branches below.
        if (iconButton!.Background!.Equals(Brushes.Red))
            return;

        // The tag's type decides which panel and pick a click affects. Resetting that panel's
        // green buttons first keeps at most one green button per panel.
        if (iconButton.Tag is PodStation podStation)
        {
            foreach (Control child in Control.PodListPanel.Children)
            {
                if (child is IconButton b)
                    if (b.Background!.Equals(Brushes.Green))
                        b.Background = Brushes.DarkGray;
            }

            // podStation cannot be null after the type pattern matches, so -1 is never stored in
            // practice.
            SelectPodId = podStation != null ? podStation.PodId : -1;
        }

        if (iconButton.Tag is Station station)
        {
            foreach (Control child in Control.StationListPanel.Children)
            {
                if (child is IconButton b)
                    if (b.Background!.Equals(Brushes.Green))
                        b.Background = Brushes.DarkGray;
            }

            // Picking a station also records its group.
            SelectStationId = station != null ? station.StationID : -1;
            SelectStationGroupId = station != null ? station.StationGroupId : -1;
        }

        if (iconButton.Tag is BotTaskStatus botTaskStatus)
        {
            foreach (Control child in Control.BotListPanel.Children)
            {
                if (child is IconButton b)
                    if (b.Background!.Equals(Brushes.Green))
                        b.Background = Brushes.DarkGray;
            }

            SelectBotId = botTaskStatus != null ? botTaskStatus.BotId : -1;
        }

        // Painted after the panel reset, so the clicked button is the one left green.
        iconButton.Background = Brushes.Green;
    }

    /// <summary>
    /// The pod and bot panels are rebuilt when the pods (pod and station) or the bots (bot and task
    /// pod) differ from their buttons' tags. A bot's task also colours its pod, so a change of
    /// either rebuilds both. A rebuilt button of the selected pod or bot stays green.
    /// </summary>
    private void TransportModeStationStatusMessage_Handler(object sender, TransportModeStationStatusMessage e)
    {
        var transportModeStationStatus = e.GetData();
        // Pairs are compared in order against the panel's tags, and a child without a PodStation
        // tag counts as (0,0). Example: reply [(3,1),(4,2)] against panel [(3,1)] differs in
        // length, so it counts as changed. The same pods in a different order also count as
        // changed.
        var podsChanged = transportModeStationStatus.PodList != null && !transportModeStationStatus.PodList
            .Select(p => (p.PodId, p.StationId))
            .SequenceEqual(Control.PodListPanel.Children.Select(c => c.Tag is PodStation p ? (p.PodId, p.StationId) : default));
        var botsChanged = transportModeStationStatus.BotTaskStatus != null && !transportModeStationStatus.BotTaskStatus
            .Select(b => (b.BotId, b.TaskPodID))
            .SequenceEqual(Control.BotListPanel.Children.Select(c => c.Tag is BotTaskStatus b ? (b.BotId, b.TaskPodID) : default));
        if (transportModeStationStatus.PodList != null)
        {
            //更新接驳点列表
            if (podsChanged || botsChanged)
            {
                Control.PodListPanel.Children.Clear();
                foreach (var pod in transportModeStationStatus.PodList)
                {
                    // Labels read "pod:station", e.g. pod 7 at station 12 gives "7:12".
                    var iconButton = CreateIconButton($"{pod.PodId}:{pod.StationId}", "Pallet");
                    iconButton.Tag = pod;
                    // Green marks the current pick. The bot loop below may still turn this button
                    // red.
                    iconButton.Background = pod.PodId == SelectPodId ? Brushes.Green : Brushes.DarkGray;
                    // 添加到布局中
                    Control.PodListPanel.Children.Add(iconButton);
                }
            }

            IsLoadingOperation = false;
        }

        if (transportModeStationStatus.BotTaskStatus != null)
        {
            // Pods are rebuilt before bots, so the recolouring below sees the new pod buttons. A
            // reply without a pod list recolours the existing ones.
            if (botsChanged || podsChanged)
            {
                //更新Bot列表
                Control.BotListPanel.Children.Clear();
                foreach (var bot in transportModeStationStatus.BotTaskStatus)
                {
                    var iconButton = CreateIconButton($"{bot.BotId}", "AgvIcon");
                    iconButton.Tag = bot;
                    iconButton.Background = bot.BotId == SelectBotId ? Brushes.Green : Brushes.DarkGray;
                    // A bot with a task is red even if it is the current pick, which blocks
                    // picking it.
                    if (bot.TaskPodID > 0)
                        iconButton.Background = Brushes.Red;
                    if (bot.TaskPodID > 0)
                    {
                        //循环检查是否有匹配的节点
                        foreach (Control child in Control.PodListPanel.Children)
                        {
                            var childButton = child as IconButton;
                            if (childButton != null)
                            {
                                var pod = childButton.Tag as PodStation;
                                if (pod != null)
                                {
                                    // The pod a bot is carrying is painted red too, so it cannot
                                    // be picked for another order.
                                    if (pod.PodId == bot.TaskPodID)
                                    {
                                        childButton.Background = Brushes.Red;
                                    }
                                }
                            }
                        }
                    }

                    // 添加到布局中
                    Control.BotListPanel.Children.Add(iconButton);
                }
            }
            else
            {
                //更新BOT当前位置
                var botTaskStatusList = transportModeStationStatus.BotTaskStatus
                    .Where(p => p.TaskPodID > 0)
                    .ToList();
                // The current-task panel is only refreshed when the bots are unchanged. On a bot
                // rebuild it keeps its old contents until a later reply.
                if (!botTaskStatusList.Select(b => b.TaskPodID)
                        .SequenceEqual(Control.CurrentTaskPodPanel.Children.Select(c => (c.Tag as BotTaskStatus)?.TaskPodID ?? 0)))
                {
                    Control.CurrentTaskPodPanel.Children.Clear();
                    foreach (var bot in botTaskStatusList)
                        if (bot.TaskPodID > 0)
                        {
                            var iconButton = CreateIconButton($"{bot.TaskPodID}", "Pallet");
                            iconButton.Tag = bot;
                            iconButton.Background = Brushes.DarkGray;
                            if (bot.TaskPodID > 0)
                                iconButton.Background = Brushes.Red;

                            // 添加到布局中
                            Control.CurrentTaskPodPanel.Children.Add(iconButton);
                        }
                }
            }


            //显示BOT当前位置
            if (transportModeStationStatus.BotTaskStatus.Count == 1)
            {
                //选中绿色标记
                var iconButton = Control.BotListPanel.Children[0] as IconButton;
                // With a single bot, the bot is picked visually and its position is published
                // unless it is busy. With several bots, the position fields keep their last
                // values.
                if (iconButton != null && !iconButton.Background.Equals(Brushes.Red))
                {
                    iconButton.Background = Brushes.Green;
                    var botTaskStatus = transportModeStationStatus.BotTaskStatus[0];
                    BotCurrentXPos = botTaskStatus.RobotTransXPos;
                    BotCurrentYPos = botTaskStatus.RobotTransYPos;
                }
            }
        }
    }

    private void InitializeData()
    {
        // Writes the backing fields directly, so no change notifications are raised during
        // construction.
        _stationGroupId = SystemConfig.GroupId;
        _isLoadingOperation = true;
    }

    /// <summary>
    /// Only the shown page polls and handles the replies: each showing registers and starts the
    /// timer again, and OnUnLoaded stops both.
    /// </summary>
    public override void OnLoaded()
    {
        base.OnLoaded();
        InitializeEvent();
        // Emptying the panels means the next status reply with any pods or bots compares as
        // changed, so those buttons are rebuilt from scratch.
        Control.PodListPanel.Children.Clear();
        NApp.SendMessage(MessageType.GET_STATIONS, new StationGroupIdRequest());

        //获取接驳点
        NApp.SendMessage(MessageType.TRANSPORT_MODE_STATUS, new StationGroupIdRequest());
        Control.StationListPanel.Children.Clear();
        Control.BotListPanel.Children.Clear();
        Control.CurrentTaskPodPanel.Children.Clear();
    }


    public TransportModeOperationViewModel()
    {
        // The command runs StartTransportModeCommand_Handler synchronously on invoke.
        StartTransportModeCommand = new RelayCommand(StartTransportModeCommand_Handler);
        InitializeData();
    }

    public override void OnUnLoaded()
    {
        // 如果有多次执行，直接停止
        _callRequestOperationTimer.Change(Timeout.Infinite, 0);
        _callRequestOperationTimer.Dispose();
        // Unregistering stops replies from reaching this page's handlers after it is unloaded.
        NApp.UnRegister(this);
    }
}
