/*
 * Call ResetConnectUrl before ConnectAsync, since connecting needs the stored URL. Incoming JSON
 * is parsed once into a BaseMessageResult and given first to every plain handler of its
 * messageType, then to a snapshot of that type's recipient handlers. Plain handlers sit in a queue
 * per type with no way to remove them; recipient handlers sit in per-type lists that UnRegister
 * clears by reference.
 */
using System.Collections.Concurrent;
using System.Net.WebSockets;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using NLog;
using WmsCircle.DataPack;

namespace WmsServer.Core.WebSocket;

/// <summary>
/// Wraps WebSocketService: relays its state as ConnectingState events, sends requests one at a
/// time and routes each received envelope by messageType to the handlers registered for it.
/// Handlers bound to a recipient run on the UI thread; the others on the receive thread.
/// </summary>
public class ConnectManager
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    private readonly WebSocketService _webSocketService = new();
    /// <summary>
    /// One slot, so at most one SendMessageAsync writes to the socket at a time and later callers
    /// wait their turn.
    /// </summary>
    private readonly SemaphoreSlim _sendLock = new(1, 1);
    private readonly ConcurrentDictionary<MessageType, ConcurrentQueue<OnMessageHandler<BaseMessageResult>>> _handlers = new();
    /// <summary>
    /// Each list is locked on itself for every add, remove and copy, since List is not thread-safe.
    /// </summary>
    private readonly ConcurrentDictionary<MessageType, List<MessageHandlerItem<BaseMessageResult, ObservableObject>>> _recipientHandlers = new();
    private string? _url;

    public event EventHandler<ConnectingState>? OnConnected;
    public event EventHandler<ConnectingState>? OnClosed;
    public event EventHandler<ConnectingState>? OnError;
    public event EventHandler<ConnectingState>? ConnectStatus;

    public ConnectManager()
    {
        // Each service event is rewrapped with this manager as sender; errors carry the service's
        // message text inside a Fail state.
        _webSocketService.ConnectStatus += (_, state) => ConnectStatus?.Invoke(this, new ConnectingState(state));
        _webSocketService.OnConnected += (_, _) => OnConnected?.Invoke(this, new ConnectingState(ConnectState.Connected));
        _webSocketService.OnClosed += (_, _) => OnClosed?.Invoke(this, new ConnectingState(ConnectState.Close));
        _webSocketService.OnError += (_, message) => OnError?.Invoke(this, new ConnectingState(ConnectState.Fail, message));
        _webSocketService.OnMessageReceived += (_, json) => Dispatch(json);
    }

    public WebSocketState State => _webSocketService.State;

    public void ResetConnectUrl(string url)
    {
        _url = url;
        _webSocketService.ResetConnectUrl(url);
    }

    /// <summary>
    /// Connects to the URL given by ResetConnectUrl; does nothing without one or while open.
    /// </summary>
    public async Task ConnectAsync()
    {
        if (string.IsNullOrEmpty(_url) || State == WebSocketState.Open)
        {
            return;
        }
        await _webSocketService.ConnectAsync(_url);
    }

    /// <summary>
    /// Without reconnect the close sticks; with it the link is made again after five seconds.
    /// </summary>
    public async Task CloseAsync(bool reconnect = false)
    {
        // Returns at once only in the None state; any other state, Closed included, still goes to
        // the service.
        if (State == WebSocketState.None)
        {
            return;
        }
        try
        {
            await _webSocketService.CloseAsync(reconnect);
        }
        catch (Exception e)
        {
            Logger.Warn("Close failed: " + e.Message);
        }
    }

    public void Register(MessageType type, OnMessageHandler<BaseMessageResult> handler)
    {
        // GetOrAdd creates the queue on first use; the same handler registered twice is enqueued
        // twice and runs twice per message.
        _handlers.GetOrAdd(type, _ => new ConcurrentQueue<OnMessageHandler<BaseMessageResult>>()).Enqueue(handler);
    }

    public void Register(ObservableObject recipient, MessageType type, OnMessageHandler<BaseMessageResult> handler)
    {
        // The list is created on first use; a recipient may add several handlers for one type, and
        // all of them are kept.
        var items = _recipientHandlers.GetOrAdd(type, _ => []);
        lock (items)
        {
            items.Add(new MessageHandlerItem<BaseMessageResult, ObservableObject>(recipient, handler));
        }
    }

    public void UnRegister(ObservableObject recipient)
    {
        foreach (var items in _recipientHandlers.Values)
        {
            lock (items)
            {
                // Matches by reference, so every handler of this recipient is removed across all
                // message types.
                items.RemoveAll(item => ReferenceEquals(item.Recipient, recipient));
            }
        }
    }

    /// <summary>
    /// Sends only while the socket is open; a failure is logged, never thrown to the caller.
    /// </summary>
    public async Task SendMessageAsync(object? sender, MessageRequest messageRequest)
    {
        if (State != WebSocketState.Open)
        {
            Logger.Warn($"Not connected, {messageRequest.messageType} not sent");
            return;
        }
        // The open check runs before this wait, so a queued send still proceeds if the socket
        // closed meanwhile; any exception then lands in the catch.
        await _sendLock.WaitAsync();
        try
        {
            await _webSocketService.SendMessageAsync(JsonConvert.SerializeObject(messageRequest));
        }
        catch (Exception e)
        {
            Logger.Warn($"Send {messageRequest.messageType} failed: {e.Message}");
        }
        finally
        {
            _sendLock.Release();
        }
    }

    private void Dispatch(string json)
    {
        BaseMessageResult? result;
        try
        {
            result = JsonConvert.DeserializeObject<BaseMessageResult>(json);
        }
        catch (Exception e)
        {
            Logger.Warn($"Dropped a message that is not an envelope: {e.Message}");
            return;
        }
        // Json.NET yields null for the JSON literal null; such a message is dropped.
        if (result == null)
        {
            return;
        }

        if (_handlers.TryGetValue(result.messageType, out var handlers))
        {
            foreach (var handler in handlers)
            {
                // Plain handlers run synchronously in registration order, before the recipient
                // handlers are posted.
                Invoke(handler, result);
            }
        }
        if (_recipientHandlers.TryGetValue(result.messageType, out var items))
        {
            List<MessageHandlerItem<BaseMessageResult, ObservableObject>> copy;
            lock (items)
            {
                // Copied under the lock, so a later UnRegister cannot change the list being
                // iterated; a recipient removed after this point still gets this message.
                copy = items.ToList();
            }
            Dispatcher.UIThread.Post(() =>
            {
                foreach (var item in copy)
                {
                    Invoke(item.Handler, result);
                }
            });
        }
    }

    /// <summary>
    /// A handler's exception is logged with the messageType and swallowed, so one failing handler
    /// does not stop the rest.
    /// </summary>
    private void Invoke(OnMessageHandler<BaseMessageResult> handler, BaseMessageResult result)
    {
        try
        {
            handler(this, result);
        }
        catch (Exception e)
        {
            Logger.Error($"Handler of {result.messageType} failed: {e.Message}");
        }
    }
}
