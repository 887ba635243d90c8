// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// One connected station client: one WebSocket at /station?stationType=..&session=..

using System.Net.WebSockets;
using System.Text;

namespace WmsServerStandIn;

/// <summary>
/// One WebSocket connection. The fields that describe the station and its login are changed by
/// handlers only while they hold <see cref="StandInState.Sync"/>.
/// </summary>
public sealed class StationSession
{
    private readonly WebSocket _socket;
    private readonly SemaphoreSlim _sendLock = new(1, 1);

    internal StationSession(WebSocket socket, string sessionId, string stationType, string remoteIp)
    {
        _socket = socket;
        SessionId = sessionId;
        StationType = stationType;
        RemoteIp = remoteIp;
    }

    /// <summary>Unique per connection, even when two connections give the same session value.</summary>
    public string ConnectionId { get; } = Guid.NewGuid().ToString("N");
    /// <summary>The <c>session</c> query value (the client sends "&lt;deviceId&gt;_&lt;random&gt;").</summary>
    public string SessionId { get; }
    /// <summary>The <c>stationType</c> query value, e.g. "DELIVERY".</summary>
    public string StationType { get; }
    public string RemoteIp { get; }
    public DateTime ConnectedAt { get; } = DateTime.Now;

    /// <summary>Set by USER_DEVICE_START / USER_DEVICE_APPLY.</summary>
    public string DeviceId { get; set; }
    public string DeviceIp { get; set; }

    /// <summary>The station group the client reports (login request, heartbeat); 0 until known.</summary>
    public int StationGroupId { get; set; }
    /// <summary>The menu the client reports in its heartbeat.</summary>
    public string CurrentMenuType { get; set; }
    public DateTime? LastHeartbeat { get; set; }

    /// <summary>The logged-in user, or null.</summary>
    public SeedUser User { get; private set; }
    public string Token { get; private set; }
    public DateTime? LoginTime { get; private set; }
    public bool IsLoggedIn => User != null;

    public bool IsOpen => _socket.State == WebSocketState.Open;

    public void BeginLogin(SeedUser user, string token)
    {
        User = user;
        Token = token;
        LoginTime = DateTime.Now;
    }

    public void EndLogin()
    {
        User = null;
        Token = null;
        LoginTime = null;
    }

    /// <summary>Sends one text frame. Failures (a socket that went away) are swallowed and reported as false.</summary>
    public async Task<bool> SendTextAsync(string json, CancellationToken cancellationToken = default)
    {
        var bytes = Encoding.UTF8.GetBytes(json);
        await _sendLock.WaitAsync(cancellationToken);
        try
        {
            if (_socket.State != WebSocketState.Open)
            {
                return false;
            }
            await _socket.SendAsync(bytes, WebSocketMessageType.Text, endOfMessage: true, cancellationToken);
            return true;
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException or ObjectDisposedException)
        {
            return false;
        }
        finally
        {
            _sendLock.Release();
        }
    }

    /// <summary>
    /// Starts the closing handshake; if the peer does not finish it within <paramref name="timeout"/>,
    /// the socket is aborted so the receive loop ends.
    /// </summary>
    public async Task CloseAsync(string reason, TimeSpan timeout)
    {
        using var cts = new CancellationTokenSource(timeout);
        try
        {
            await _sendLock.WaitAsync(cts.Token);
            try
            {
                if (_socket.State is WebSocketState.Open or WebSocketState.CloseReceived)
                {
                    await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, reason, cts.Token);
                }
            }
            finally
            {
                _sendLock.Release();
            }

            while (_socket.State is not (WebSocketState.Closed or WebSocketState.Aborted) && !cts.IsCancellationRequested)
            {
                await Task.Delay(20, CancellationToken.None);
            }
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException or ObjectDisposedException)
        {
        }

        if (_socket.State is not (WebSocketState.Closed or WebSocketState.Aborted))
        {
            _socket.Abort();
        }
    }

    public override string ToString() =>
        $"session {SessionId}{(User != null ? " user " + User.UserName : "")}";
}
