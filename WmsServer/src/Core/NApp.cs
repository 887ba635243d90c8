/*
 * Wraps one websocket connection manager behind static calls. Init builds the manager, subscribes
 * to its connect and close events and routes four incoming message types into the shared state in
 * UApp; StartConnectToWms then opens the link. Once connected, a timer sends a heartbeat every
 * three seconds and counts the replies, and too many unanswered sends close the link so the
 * manager reconnects. A second timer, started in Init, polls the device network every three
 * seconds and also drops the link when the network state changes. Other code registers its own
 * message and state handlers here and sends requests through the SendMessage overloads, all of
 * which need Init to have run.
 */
using NLog;
using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using WmsCircle.DataPack;
using WmsCircle.Messaging;
using WmsCircle.DataPack.Operation;
using WmsCircle.DataPack.System;
using WmsServer.Config;
using WmsServer.Core.WebSocket;
using WmsServer.Utils;
using WmsLocalization.Assets;

namespace WmsServer.Core;

public static class NApp
{
    private static ConnectManager? _connectManager;
    /// <summary>
    /// A new timer is created on each connection and disposed when the manager reports the link
    /// closed.
    /// </summary>
    private static Timer? _heartbeatTimer;
    private static Timer? _networkStateTimer;
    private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();

    // 是否无效的License
    private static bool IsInvalidLicense = false;

    /// <summary>
    /// Last network state seen by the poll. It starts at true, so a device that is offline at the
    /// first tick is reported as a change.
    /// </summary>
    private static bool _isConnectedNetwork = true;
    /// <summary>
    /// Counts heartbeats sent without a valid reply: each send increments it, each valid reply
    /// decrements it, and it is reset to zero once it passes three.
    /// </summary>
    private static volatile int HeartBeatRequestNumberOfTimes = 0;

    public static void Init()
    {
        // Due time 0 and period 3000 ms, so the network check runs at once and then every three
        // seconds, even before any connection exists.
        _networkStateTimer = new Timer(TimerCheckNetworkState_Callback, null, 0, 3000);
        _connectManager = new  ConnectManager();
        _connectManager.OnConnected += ConnectManager_OnConnected;
        _connectManager.OnClosed += ConnectManager_OnClosed;
        Logger.Debug("Init");

        // These handlers cover the messages this class stores itself; the Register overloads below
        // add handlers from other code.
        _connectManager.Register(MessageType.HEARTBEAT, HeartBeatHandler);
        _connectManager.Register(MessageType.OPERATION_STATUS_REQUEST,OperationStatusResultHandler);
        _connectManager.Register(MessageType.POST_POD_LAYOUT_LAYER_COLOR, PodLayoutLayerHandler);
        _connectManager.Register(MessageType.POST_USER_CONFIG,UserConfigHandler);
    }

    public static void StartConnectToWms()
    {
        _connectManager?.ConnectAsync();
    }


    #region Message Handler

    private static void UserConfigHandler(object? sender, BaseMessageResult e)
    {
        UApp.UserConfigs = e.ToList<UserConfig>();
    }
    
    private static void HeartBeatHandler(object? sender, BaseMessageResult e)
    {
        // When the data equals the invalid-license marker, the license is flagged and
        // LicenseInvalid is sent through MApp instead. The pending count is not decremented, so
        // such replies still lead to the link being dropped after enough sends.
        if (!e.data.Equals(LicenseUtils.InvalidLicense))
        {
            IsInvalidLicense = false;
            var heartBeat = e.ToObject<Heartbeat>();
            UApp.Heartbeat = heartBeat;
            MApp.Send(heartBeat);
            // Balances the increment in SendHeartBeat, so steady valid replies keep the count near
            // zero.
            Interlocked.Decrement(ref HeartBeatRequestNumberOfTimes);
            Logger.Debug("HeartBeatHandler-> {0}", heartBeat.CurrentTime);
        }
        else
        {
            IsInvalidLicense = true;
            MApp.Send(new LicenseInvalid());
        }
    }

    private static void PodLayoutLayerHandler(object? sender, BaseMessageResult e)
    {
        UApp.PodLayoutLayersColors = e.ToList<PodLayoutLayersColor>();
    }

    private static void OperationStatusResultHandler(object? sender, BaseMessageResult? e)
    {
        UApp.OperationStatusResult = e.ToObject<OperationStatusResult>();
    }

    #endregion

    #region 网络状态检测

    private static event EventHandler<ConnectingState>? OnNetworkState;

    private static void TimerCheckNetworkState_Callback(object? state)
    {
        var connected = SystemUtils.IsNetworkConnected();
        // Sent on every tick with the previous and current values, whether or not they differ.
        MApp.Send(new DeviceNetworkState(_isConnectedNetwork, connected));
        if (_isConnectedNetwork != connected)
        {
            Logger.Debug($"Device network state {_isConnectedNetwork}->{connected}");
            _isConnectedNetwork = connected;
            OnNetworkState?.Invoke(null,
                new ConnectingState(_isConnectedNetwork ? ConnectState.Connected : ConnectState.Fail,
                    _isConnectedNetwork ? ResLanguage.Connected : ResLanguage.Disconnected));
            // This only closes the link when it is open. Going offline therefore drops a live
            // link, while coming back online leaves a manager that isn't open untouched.
            CloseAsync();
        }
    }

    #endregion

    #region 连接状态改变

    private static void ConnectManager_OnConnected(object? sender, ConnectingState connectingState)
    {
        // The manager is passed as timer state, though the callback does not read it. The first
        // heartbeat goes out immediately.
        _heartbeatTimer = new Timer(HeartbeatTimer_Callback, _connectManager, 0, 3000);
        Logger.Debug("Start SendHeartBeat");
    }

    private static void ConnectManager_OnClosed(object? sender, ConnectingState connectingState)
    {
        if (_heartbeatTimer != null)
        {
            // Stops further heartbeats; the next connect creates a fresh timer.
            _heartbeatTimer.Change(Timeout.Infinite, 0);
            _heartbeatTimer.Dispose();
            Logger.Debug("Stop SendHeartBeat");
        }
    }

    private static void HeartbeatTimer_Callback(object? state)
    {
        SendHeartBeat();
    }

    #endregion

    #region Register、UnRegister

    public static void Destroy()
    {
        _connectManager?.CloseAsync();
    }

    /// <summary>
    /// 注册连接状态变化事件
    /// </summary>
    /// <param name="type">连接状态</param>
    /// <param name="handler">事件处理Handler</param>
    public static void Register(NEventType type, EventHandler<ConnectingState> handler)
    {
        // Init must run first for every case except DeviceNetState, because the other cases
        // subscribe to the manager directly. Any type not listed here is ignored.
        switch (type)
        {
            case NEventType.ConnectStatus:
                _connectManager.ConnectStatus += handler;
                break;
            case NEventType.OnClosed:
                _connectManager.OnClosed += handler;
                break;
            case NEventType.OnConnected:
                _connectManager.OnConnected += handler;
                break;
            case NEventType.OnError:
                _connectManager.OnError += handler;
                break;
            case NEventType.DeviceNetState:
                OnNetworkState += handler;
                break;
        }
    }

    public static void Register<TMessage>(OnMessageHandler<TMessage> action) where TMessage : BaseMessageResult
    {
        // A throwaway instance is built only to read its messageType, so TMessage needs a public
        // parameterless constructor, or Activator throws.
        var instance = Activator.CreateInstance(typeof(TMessage));
        if (instance != null)
        {
            var message = (BaseMessageResult)instance;
            // The wrapper converts each raw result to TMessage with ToObj before calling the
            // handler.
            _connectManager?.Register(message.messageType,
                (sender, messageResult) => { action(sender, messageResult.ToObj<TMessage>()); });
        }
    }

    public static void Register<TMessage>(MessageType type, OnMessageHandler<TMessage> action)
        where TMessage : BaseMessageResult
    {
        _connectManager?.Register(type, (sender, messageResult) => { action(sender, messageResult.ToObj<TMessage>()); });
    }


    public static void Register<TMessage>(ObservableObject recipient, MessageType type,
        OnMessageHandler<TMessage> action) where TMessage : BaseMessageResult
    {
        // The recipient is passed along with the handler; UnRegister later hands the same object
        // to the manager.
        _connectManager?.Register(recipient, type,
            (sender, messageResult) => { action(sender, messageResult.ToObj<TMessage>()); });
    }

    public static void Register(ObservableObject recipient, MessageType type, OnMessageHandler action)
    {
        _connectManager?.Register(recipient, type,
            (sender, messageResult) => { action(sender, messageResult.data == null ? "" : messageResult.data.ToString()); });
    }


    public static void Register<TMessage>(ObservableObject recipient, OnMessageHandler<TMessage> action) where TMessage : BaseMessageResult
    {
        var instance = Activator.CreateInstance(typeof(TMessage));
        if (instance != null)
        {
            var message = (BaseMessageResult)instance;

            _connectManager?.Register(recipient, message.messageType,
                (sender, messageResult) => { action(sender, messageResult.ToObj<TMessage>()); });
        }
    }
    
    public static void UnRegister(ObservableObject recipient)
    {
        _connectManager?.UnRegister(recipient);
    }

    #endregion

    #region Send

    private static void SendHeartBeat()
    {
        if (GetState() == WebSocketState.Open)
        {
            // The request carries the configured station group id and the current menu type as
            // strings.
            var heartbeatRequest = new HeartBeatRequest(ConfigUtils.GetAppConfig().StationGroupId.ToString(),UApp.CurrentMenuType.ToString());
            SendMessage(null,heartbeatRequest);
            Interlocked.Increment(ref HeartBeatRequestNumberOfTimes);
            // With no replies at all, sends at 0, 3, 6 and 9 s push the count to 1, 2, 3 and 4. At
            // 4 the count resets to 0 and the link is closed for reconnect.
            if (HeartBeatRequestNumberOfTimes > 3)
            {
                HeartBeatRequestNumberOfTimes = 0;
                CloseAsync();
            }
            Logger.Debug("Send HeartBeat {0}-{1}",DateTime.Now,HeartBeatRequestNumberOfTimes);
        }
    }

    public static void SendMessage(MessageType type)
    {
        SendMessage(null,new MessageRequest(type));
    }

    public static void SendMessage<TData>(MessageType type, TData data)
    {
        SendMessage(null,new MessageRequest(type, data));
    }
    
    public static void  SendMessage(object? sender, MessageType type)
    {
        SendMessage(sender,new MessageRequest(type));
    }

    public static void SendMessage<TData>(object? sender, MessageType type, TData data)
    {
        SendMessage(sender,new MessageRequest(type, data));
    }
    
    /// <summary>
    /// Every overload ends here, passing null when no sender is given. The manager is used without
    /// a null check, so Init must have run.
    /// </summary>
    public static void SendMessage(object? sender, MessageRequest messageRequest)
    {
        _connectManager.SendMessageAsync(sender, messageRequest);
    }



    #endregion

    #region 重设连接配置参数、关闭

    public static void ResetConnectUrl()
    {
        var config = ConfigUtils.GetAppConfig();
        var scheme = config.UseSsl ? "wss" : "ws";
        string url =
            $"{scheme}://{config.ServerUrl}:{config.ServerPort}/station?stationType={config.StationType}&session={SystemUtils.GetDeviceSessionId()}";
        _connectManager?.ResetConnectUrl(url);
    }

    /// <summary>
    /// Drops an open link; the connection is made again after five seconds. Destroy closes for good.
    /// </summary>
    public static void CloseAsync()
    {
        if (_connectManager?.State == WebSocketState.Open)
        {
            _connectManager.CloseAsync(reconnect: true);
        }
    }

    /// <summary>
    /// The manager is read without a null check, so Init must have run.
    /// </summary>
    public static WebSocketState GetState()
    {
        return _connectManager.State;
    }

    #endregion
}
