// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Hosts the /station WebSocket, keeps one StationSession per connection and dispatches each
// request to the handler of its MessageType. Startable in process (tests) and from Program.

using System.Net.WebSockets;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WmsCircle.DataPack;
using WmsServerStandIn.Handlers;
using WmsServerStandIn.Protocol;

namespace WmsServerStandIn;

/// <summary>
/// A running stand-in. Start it with <see cref="StartAsync(string, string)"/>; read the bound
/// address from <see cref="Url"/> / <see cref="Port"/> (a url with port 0 binds a free port);
/// stop it with <see cref="StopAsync"/> or by disposing it.
/// </summary>
public sealed class StandInServer : IAsyncDisposable
{
    /// <summary>The WebSocket path the client connects to.</summary>
    public const string StationPath = "/station";

    private static readonly JsonSerializerSettings WireSettings = new()
    {
        NullValueHandling = NullValueHandling.Include,
        Formatting = Formatting.None
    };

    private readonly WebApplication _app;
    private readonly ILogger _log;
    private int _stopped;

    private StandInServer(WebApplication app, StandInState state, StandInHandlers handlers, ILogger log)
    {
        _app = app;
        State = state;
        Handlers = handlers;
        _log = log;
    }

    public StandInState State { get; }
    public StandInHandlers Handlers { get; }

    /// <summary>The bound base address, e.g. "http://127.0.0.1:5080".</summary>
    public string Url { get; private set; }
    public int Port { get; private set; }
    /// <summary>The WebSocket address without query, e.g. "ws://127.0.0.1:5080/station".</summary>
    public string StationUrl => "ws" + Url.Substring("http".Length) + StationPath;

    /// <summary>The connected sessions at this moment.</summary>
    public IReadOnlyList<StationSession> Sessions
    {
        get
        {
            lock (State.Sync)
            {
                return State.Sessions.ToList();
            }
        }
    }

    /// <summary>
    /// Loads the seed (null: the seed.json beside the assembly) and starts listening on
    /// <paramref name="url"/> (e.g. "http://127.0.0.1:0" for a free port).
    /// </summary>
    public static Task<StandInServer> StartAsync(string url, string seedPath) =>
        StartAsync(url, StandInState.Load(seedPath ?? StandInState.DefaultSeedPath));

    /// <summary>Starts listening on <paramref name="url"/> with a state the caller built.</summary>
    public static async Task<StandInServer> StartAsync(string url, StandInState state,
        Action<ILoggingBuilder> configureLogging = null)
    {
        ArgumentNullException.ThrowIfNull(state);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            ContentRootPath = AppContext.BaseDirectory
        });
        builder.WebHost.UseUrls(string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080" : url);
        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole(o =>
        {
            o.SingleLine = true;
            o.TimestampFormat = "HH:mm:ss ";
        });
        builder.Logging.SetMinimumLevel(LogLevel.Information);
        builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
        configureLogging?.Invoke(builder.Logging);
        builder.Services.Configure<ConsoleLifetimeOptions>(o => o.SuppressStatusMessages = true);
        builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(5));

        var app = builder.Build();
        var log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("WmsServerStandIn");
        var server = new StandInServer(app, state, new StandInHandlers(state, log), log);

        app.UseWebSockets(new WebSocketOptions { KeepAliveInterval = TimeSpan.FromSeconds(30) });
        app.Map(StationPath, server.AcceptAsync);
        app.MapGet("/", () => Results.Text(
            "WMS server stand-in (a stand-in for a server that commands robots). WebSocket: " + StationPath + "?stationType=..&session=..\n"));
        app.Lifetime.ApplicationStopping.Register(() => _ = server.CloseAllSessionsAsync("server stopping"));

        await app.StartAsync();
        var address = app.Urls.First();
        var uri = new Uri(address);
        server.Url = $"{uri.Scheme}://{uri.Host}:{uri.Port}";
        server.Port = uri.Port;
        log.LogInformation("WMS server stand-in listening on {Url}{Path}", server.Url, StationPath);
        return server;
    }

    /// <summary>Completes when the host stops (Ctrl+C / SIGTERM, or <see cref="StopAsync"/>).</summary>
    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async Task StopAsync()
    {
        if (Interlocked.Exchange(ref _stopped, 1) == 1)
        {
            return;
        }
        await CloseAllSessionsAsync("server stopping");
        await _app.StopAsync();
    }

    public async ValueTask DisposeAsync()
    {
        await StopAsync();
        await _app.DisposeAsync();
    }

    /// <summary>Sends a message to a session outside any request (tests, later pushes).</summary>
    public Task<bool> PushAsync(StationSession session, MessageType type, object data,
        ResultStatus status = ResultStatus.SUCCESS)
    {
        string json;
        lock (State.Sync)
        {
            json = JsonConvert.SerializeObject(Reply.Push(session, type, data, status).Envelope, WireSettings);
        }
        return session.SendTextAsync(json);
    }

    private Task CloseAllSessionsAsync(string reason) =>
        Task.WhenAll(Sessions.Select(s => s.CloseAsync(reason, TimeSpan.FromSeconds(2))));

    private async Task AcceptAsync(HttpContext context)
    {
        if (!context.WebSockets.IsWebSocketRequest)
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            await context.Response.WriteAsync("WebSocket requests only.");
            return;
        }

        var query = context.Request.Query;
        string sessionId = query["session"];
        if (string.IsNullOrEmpty(sessionId))
        {
            sessionId = "anonymous_" + Guid.NewGuid().ToString("N")[..8];
        }
        string stationType = query["stationType"];

        using var socket = await context.WebSockets.AcceptWebSocketAsync();
        var session = new StationSession(socket, sessionId, stationType,
            context.Connection.RemoteIpAddress?.ToString());
        lock (State.Sync)
        {
            State.Sessions.Add(session);
        }
        _log.LogInformation("{Session} connected (stationType {StationType}, from {Ip})", session, stationType, session.RemoteIp);

        try
        {
            await ReceiveLoopAsync(socket, session);
        }
        finally
        {
            lock (State.Sync)
            {
                State.Sessions.Remove(session);
                // A closed connection ends its login, so the account is free again.
                session.EndLogin();
            }
            _log.LogInformation("session {SessionId} disconnected", session.SessionId);
        }
    }

    private async Task ReceiveLoopAsync(WebSocket socket, StationSession session)
    {
        var buffer = new byte[16 * 1024];
        using var message = new MemoryStream();
        while (socket.State == WebSocketState.Open)
        {
            WebSocketReceiveResult result;
            try
            {
                result = await socket.ReceiveAsync(buffer, CancellationToken.None);
            }
            catch (Exception e) when (e is WebSocketException or OperationCanceledException or ObjectDisposedException)
            {
                return;
            }

            if (result.MessageType == WebSocketMessageType.Close)
            {
                if (socket.State == WebSocketState.CloseReceived)
                {
                    try
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
                    }
                    catch (Exception e) when (e is WebSocketException or ObjectDisposedException)
                    {
                    }
                }
                return;
            }

            message.Write(buffer, 0, result.Count);
            if (!result.EndOfMessage)
            {
                continue;
            }

            var isText = result.MessageType == WebSocketMessageType.Text;
            var text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
            message.SetLength(0);
            if (!isText)
            {
                _log.LogWarning("{Session}: binary frame ignored", session);
                continue;
            }
            await DispatchAsync(session, text);
        }
    }

    /// <summary>
    /// Runs the handler of one request under the state lock and sends what it returns. Anything
    /// that is not a known, well-formed request is logged and dropped; nothing here throws.
    /// </summary>
    private async Task DispatchAsync(StationSession session, string text)
    {
        if (!StandInRequest.TryParse(text, out var request, out var error))
        {
            _log.LogWarning("{Session}: dropped a message ({Error}): {Text}", session, error, Shorten(text));
            return;
        }

        if (!Handlers.TryGet(request.MessageType, out var handler))
        {
            _log.LogWarning("{Session}: no handler for {Type}; ignored", session, request.MessageType);
            return;
        }

        if (request.MessageType != MessageType.HEARTBEAT)
        {
            _log.LogInformation("{Session} <- {Type} {MsgId}", session, request.MessageType, request.MsgId);
        }

        var sends = new List<(StationSession Target, string Json)>();
        lock (State.Sync)
        {
            try
            {
                foreach (var outgoing in handler(session, request) ?? Enumerable.Empty<Outgoing>())
                {
                    sends.Add((outgoing.Target ?? session,
                        JsonConvert.SerializeObject(outgoing.Envelope, WireSettings)));
                }
            }
            catch (Exception e)
            {
                _log.LogWarning("{Session}: {Type} dropped, the handler failed: {Error}", session, request.MessageType, e.Message);
                return;
            }
        }

        foreach (var (target, json) in sends)
        {
            if (!await target.SendTextAsync(json))
            {
                _log.LogDebug("{Session}: could not send to {Target}", session, target);
            }
        }
    }

    private static string Shorten(string text) => text.Length <= 300 ? text : text[..300] + "...";
}
