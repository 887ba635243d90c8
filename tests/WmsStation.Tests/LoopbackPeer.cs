/*
 * Lets a test act as the WMS server. An HttpListener on a free loopback port accepts WebSocket
 * upgrades, and ReadLoop queues each text read from a client on Received. Send and SendInTwoFrames
 * write to the client accepted last. ConnectAppAsync writes a config that points at this port,
 * registers it with fake device answers and starts the NApp connection, returning once a socket is
 * accepted; Next then takes queued texts, dropping those of other types, until one of the asked
 * messageType arrives. Dispose closes the listener, which ends the accept loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using WmsCircle.Server;
using WmsServer.Config;
using WmsServer.Core;
using WmsServer.Utils;

namespace WmsStation.Tests;

/// <summary>
/// Plays the server's part over a loopback WebSocket: keeps the last client that connected, hands
/// out what it sends and sends it raw text.
/// </summary>
public sealed class LoopbackPeer : IDisposable
{
    private readonly HttpListener _listener = new();
    /// <summary>
    /// Replaced on each accepted connection, so sends go to the newest client; null until the first
    /// one connects.
    /// </summary>
    private WebSocket _client;
    /// <summary>
    /// Unbounded, so ReadLoop never waits on a slow reader; texts Next skips are dropped, others
    /// stay queued.
    /// </summary>
    public readonly Channel<string> Received = Channel.CreateUnbounded<string>();
    /// <summary>
    /// RunContinuationsAsynchronously keeps code awaiting Connected from running inline on the
    /// accept loop when TrySetResult completes it.
    /// </summary>
    public readonly TaskCompletionSource Connected = new(TaskCreationOptions.RunContinuationsAsynchronously);
    public int Port { get; }

    public LoopbackPeer()
    {
        // Port 0 lets the OS pick a free port; it is read and released so the HttpListener prefix
        // can use it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
        _listener.Start();
        // The discarded task runs for the peer's whole lifetime.
        _ = AcceptLoop();
    }

    private async Task AcceptLoop()
    {
        while (_listener.IsListening)
        {
            try
            {
                var context = await _listener.GetContextAsync();
                _client = (await context.AcceptWebSocketAsync(null)).WebSocket;
                // TrySetResult rather than SetResult, so a later connection does not throw on the
                // already completed Connected.
                Connected.TrySetResult();
                _ = ReadLoop(_client);
            }
            catch (Exception)
            {
                // Any failure, including the one GetContextAsync raises when Dispose closes the
                // listener, ends the loop.
                return;
            }
        }
    }

    private async Task ReadLoop(WebSocket socket)
    {
        // Each read is decoded and queued on its own without checking EndOfMessage, so a message
        // that arrives in several reads is queued as several strings.
        var buffer = new byte[65536];
        while (socket.State == WebSocketState.Open)
        {
            try
            {
                var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                // A close frame ends reading without queuing anything.
                if (result.MessageType == WebSocketMessageType.Close) return;
                await Received.Writer.WriteAsync(Encoding.UTF8.GetString(buffer, 0, result.Count));
            }
            catch (Exception)
            {
                return;
            }
        }
    }

    /// <summary>
    /// _client is null until a client connects, so this is meant to be called after Connected
    /// completes.
    /// </summary>
    public Task Send(string text) =>
        _client.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);

    /// <summary>
    /// Sends the text as one message in two frames, the first holding its first cut bytes.
    /// </summary>
    public async Task SendInTwoFrames(string text, int cut)
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        // endOfMessage false on the first send makes the two frames one text message; cut is a
        // byte offset, so it may fall inside a multi-byte UTF-8 character.
        await _client.SendAsync(bytes.AsMemory(0, cut), WebSocketMessageType.Text, false, CancellationToken.None);
        await _client.SendAsync(bytes.AsMemory(cut), WebSocketMessageType.Text, true, CancellationToken.None);
    }

    /// <summary>
    /// The next text the client sent whose messageType is the given one.
    /// </summary>
    public async Task<string> Next(string messageType)
    {
        // One ten-second limit covers every read in this call; ReadAsync throws
        // OperationCanceledException when it runs out.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        while (true)
        {
            var text = await Received.Reader.ReadAsync(timeout.Token);
            // A plain substring test on the compact form "messageType":"X", so a text with spaces
            // around the colon would not match.
            if (text.Contains($"\"messageType\":\"{messageType}\"")) return text;
        }
    }

    /// <summary>
    /// Fixed answers for the app: a wired, connected device on loopback.
    /// </summary>
    private class Device : IDeviceUtils, INetworkState
    {
        public string GetDeviceId() => "00AA11BB22CC";
        public string GetLocalIp() => "127.0.0.1";
        public bool IsWiFiConnected() => false;
        public bool IsEthernetConnected() => true;
        public bool IsNetworkConnected() => true;
    }

    /// <summary>
    /// Points the program's config at this peer and connects NApp to it, as the program starts it.
    /// </summary>
    public async Task ConnectAppAsync()
    {
        // A new temp directory per call keeps config, license and cache files apart between runs;
        // only config.json is written beforehand.
        var dir = Directory.CreateTempSubdirectory("wms-napp").FullName;
        File.WriteAllText(Path.Combine(dir, "config.json"),
            $$"""{"ServerUrl":"127.0.0.1","ServerPort":{{Port}},"StationType":"DELIVERY","StationGroupId":1}""");
        ConfigUtils.Register(new ConfigManager(Path.Combine(dir, "config.json"), Path.Combine(dir, "license.json"),
            Path.Combine(dir, "appcache.json")));
        var device = new Device();
        // One object serves both registrations, device utilities and network state.
        SystemUtils.Register(device, device);
        // These calls come after ConfigUtils and SystemUtils are registered, so NApp starts with
        // this peer's config and the fake device.
        NApp.Init();
        NApp.ResetConnectUrl();
        NApp.StartConnectToWms();
        // Waits until the accept loop has a client, throwing TimeoutException after ten seconds.
        await Connected.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    public void Dispose() => _listener.Close();
}
