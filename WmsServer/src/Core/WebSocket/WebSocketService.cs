/*
 * Wraps one client WebSocket connection to a server and retries every 5 seconds after a failed
 * connect or a lost connection. ConnectAsync stores the URL and builds a fresh socket that records
 * the server's TLS certificate and chain during the handshake. It then starts a background receive
 * loop, while a failed attempt schedules ReconnectAsync, which calls ConnectAsync again. The
 * receive loop assembles frames into whole text messages and raises each as an event. When the
 * socket stops being open, it raises the close events and reconnects. CloseAsync sets a flag that
 * stops pending retries unless a reconnect is requested, and ConnectStatus reports each state
 * change along the way.
 */
using System.Net.WebSockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NLog;

namespace WmsServer.Core.WebSocket;

public class WebSocketService
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    private ClientWebSocket? _webSocket;
    private CancellationTokenSource? _cancellationTokenSource;
    /// <summary>
    /// Filled by the validation callback during a TLS handshake; not cleared on disconnect, so a
    /// later handshake overwrites them.
    /// </summary>
    private X509Certificate2? _serverCertificate;
    private X509Chain? _certificateChain;
    private X509Certificate2? _rootCertificate;
    /// <summary>
    /// Last URL given to ConnectAsync or ResetConnectUrl; ReconnectAsync retries against it and
    /// does nothing while it is null or empty.
    /// </summary>
    private string? _currentServerUrl;
    /// <summary>
    /// Set by CloseAsync without reconnect and cleared by ConnectAsync; ReconnectAsync checks it
    /// after its delay.
    /// </summary>
    private bool _closed;

    public event EventHandler? OnConnected;
    public event EventHandler<ConnectState>? ConnectStatus;
    public event EventHandler<string>? OnMessageReceived;
    public event EventHandler<string>? OnError;
    public event EventHandler? OnClosed;
    public event EventHandler<X509Certificate2>? OnCertificateReceived;

    public X509Certificate2? ServerCertificate => _serverCertificate;
    public X509Certificate2? RootCertificate => _rootCertificate;
    public X509Chain? CertificateChain => _certificateChain;

    public WebSocketService()
    {
    }

    /// <summary>
    /// Errors raised while connecting do not escape: each reports ConnectFail and starts
    /// ReconnectAsync in the background, so the await completes whether or not a connection was
    /// made.
    /// </summary>
    public async Task ConnectAsync(string uri)
    {
        // Only an open socket blocks a new connect; a socket still connecting or closing is
        // disposed and replaced.
        if (_webSocket is { State: WebSocketState.Open })
        {
            throw new InvalidOperationException("WebSocket is already connected.");
        }
        _currentServerUrl = uri;
        _closed = false;
        // A ClientWebSocket can only be connected once, so each attempt disposes the previous
        // socket and token source and builds new ones.
        _webSocket?.Dispose();
        _cancellationTokenSource?.Dispose();
        _webSocket = new ClientWebSocket();
        // Runs only during a TLS handshake, so for non-secure URIs no certificate is captured.
        _webSocket.Options.RemoteCertificateValidationCallback = (_, certificate, chain, sslPolicyErrors) =>
        {
            if (certificate is X509Certificate2 cert)
            {
                _serverCertificate = cert;
                _certificateChain = chain;

                Logger.Info("SSL Certificate received:");
                Logger.Info($"  Subject: {cert.Subject}");
                Logger.Info($"  Issuer: {cert.Issuer}");
                Logger.Info($"  Serial Number: {cert.SerialNumber}");
                Logger.Info($"  Not Before: {cert.NotBefore}");
                Logger.Info($"  Not After: {cert.NotAfter}");
                Logger.Info($"  Thumbprint: {cert.Thumbprint}");
                Logger.Info($"  Version: {cert.Version}");
                
                if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
                {
                    Logger.Warn($"  SSL Policy Errors: {sslPolicyErrors}");
                }
                else
                {
                    Logger.Info("  SSL Policy Errors: None");
                }

                this.OnCertificateReceived?.Invoke(this, cert);
            }
            
            // The connection is accepted only when no policy errors were reported; an untrusted or
            // mismatched certificate makes the connect fail and enter the retry cycle, though its
            // details were already stored and announced.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; 
        };
        _webSocket.Options.KeepAliveTimeout = TimeSpan.FromSeconds(10);
        // A cancelled token source cannot be reused, and CloseAsync cancels the previous one, so
        // each attempt gets its own.
        _cancellationTokenSource = new CancellationTokenSource();
        
        try
        {
            Logger.Debug("Start to connect to wms server");
            ConnectStatus?.Invoke(this,ConnectState.Start);
            await _webSocket.ConnectAsync(new Uri(uri), _cancellationTokenSource.Token);
            
            ConnectStatus?.Invoke(this,ConnectState.Connected);
            OnConnected?.Invoke(this, EventArgs.Empty);
            // Discarded task: the loop runs on its own, and ConnectAsync returns once the
            // handshake is done.
            _ = ReceiveMessagesAsync();
            Logger.Debug("Connected to server successfully.");
        }
        catch (WebSocketException e)
        {
            Logger.Error($"WebSocketException: {e.Message},State: {_webSocket.State}");
            ConnectStatus?.Invoke(this,ConnectState.ConnectFail);
            // Not awaited, so the caller is not held up; with the server down the sequence is
            // Start, ConnectFail, 5 s wait, Start, ConnectFail, and so on until it answers or
            // CloseAsync stops the cycle.
            _ = ReconnectAsync();
        }
        catch (OperationCanceledException e)
        {
            Logger.Error($"OperationCanceledException: {e.Message},State: {_webSocket.State}");
            ConnectStatus?.Invoke(this,ConnectState.ConnectFail);
            _ = ReconnectAsync();
        }
        catch (Exception e)
        {
            Logger.Error($"An unexpected error occurred: {e.Message},State: {_webSocket.State}");
            ConnectStatus?.Invoke(this,ConnectState.ConnectFail);
            _ = ReconnectAsync();
        }
    }

    /// <summary>
    /// Returns null until a TLS handshake has delivered a certificate; the summary combines it with
    /// the chain captured alongside it.
    /// </summary>
    public CertificateInfo? GetCertificateInfo()
    {
        if (_serverCertificate == null)
        {
            Logger.Warn("No SSL certificate available.");
            return null;
        }

        var info = CertificateInfo.FromCertificate(_serverCertificate, _certificateChain);
        Logger.Info($"Certificate Info:\n{info}");
        return info;
    }

    public X509Certificate2? GetRootCertificate()
    {
        if (_rootCertificate == null)
        {
            Logger.Warn("No root certificate available.");
            return null;
        }

        Logger.Info("Root Certificate:");
        Logger.Info($"  Subject: {_rootCertificate.Subject}");
        Logger.Info($"  Issuer: {_rootCertificate.Issuer}");
        Logger.Info($"  Thumbprint: {_rootCertificate.Thumbprint}");
        Logger.Info($"  Valid From: {_rootCertificate.NotBefore}");
        Logger.Info($"  Valid To: {_rootCertificate.NotAfter}");

        return _rootCertificate;
    }

    public void ExportRootCertificate(string filePath)
    {
        if (_rootCertificate == null)
        {
            Logger.Warn("No root certificate available to export.");
            return;
        }

        try
        {
            var bytes = _rootCertificate.Export(X509ContentType.Cert);
            File.WriteAllBytes(filePath, bytes);
            Logger.Info($"Root certificate exported to: {filePath}");
        }
        catch (Exception ex)
        {
            Logger.Error($"Failed to export root certificate: {ex.Message}");
        }
    }

    /// <summary>
    /// Sends the whole string as one UTF-8 text frame marked as the end of the message; it throws
    /// rather than queueing when the socket is not open.
    /// </summary>
    public async Task SendMessageAsync(string message)
    {
        if (_webSocket?.State != WebSocketState.Open)
        {
            throw new InvalidOperationException("WebSocket is not connected.");
        }

        var messageBytes = Encoding.UTF8.GetBytes(message);
        await _webSocket.SendAsync(new ArraySegment<byte>(messageBytes),WebSocketMessageType.Text,true,_cancellationTokenSource.Token);
    }

    /// <summary>
    /// Reads are gathered until the end of a message, so a message larger than the 100 KB buffer or
    /// sent in several frames is raised as one event.
    /// </summary>
    private async Task ReceiveMessagesAsync()
    {
        var buffer = new byte[102400];
        var received = new MemoryStream();
        while (_webSocket.State == WebSocketState.Open)
        {
            try
            {
                var result = await _webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), _cancellationTokenSource.Token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    // Answers the server's close frame to finish the close handshake before
                    // leaving the loop.
                    await _webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closing", _cancellationTokenSource.Token);
                    break;
                }

                // Example: a 250,000-byte message read as 102,400, 102,400 and 45,200 bytes is
                // held here until the third read reports EndOfMessage, then decoded once.
                received.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                {
                    continue;
                }
                // Decoding only the complete message keeps UTF-8 characters split across reads
                // intact; GetBuffer avoids a copy, and Length bounds it because the buffer may be
                // larger.
                var message = Encoding.UTF8.GetString(received.GetBuffer(), 0, (int)received.Length);
                // Setting the length to zero keeps the grown capacity for the next message.
                received.SetLength(0);
                OnMessageReceived?.Invoke(this, message);
            }
            catch (Exception e)
            {
                // The error is reported, and the loop goes on only while the socket still reports
                // Open.
                Logger.Error("WebSocket message Invoke error: "+e.Message);
                ConnectStatus?.Invoke(this,ConnectState.Fail);
                OnError?.Invoke(this, e.Message);
            }
        }

        // Reached after a close frame or a failed socket, and starts a reconnect in both cases
        // unless CloseAsync was called without reconnect.
        if (_webSocket.State != WebSocketState.Open)
        {
            ConnectStatus?.Invoke(this,ConnectState.Close);
            OnClosed?.Invoke(this, EventArgs.Empty);
            Logger.Warn("WebSocket disconnected. Attempting to reconnect...");
            await ReconnectAsync();
        }
    }

    /// <summary>
    /// Without reconnect the close sticks: no retry connects again until ConnectAsync is called.
    /// </summary>
    public async Task CloseAsync(bool reconnect = false)
    {
        // Written first, so a ReconnectAsync already waiting sees it when its delay ends.
        _closed = !reconnect;
        if (_webSocket?.State == WebSocketState.Open)
        {
            // The close handshake gets at most 3 s before the token cancels it.
            _cancellationTokenSource!.CancelAfter(TimeSpan.FromSeconds(3));
            await _webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closing", _cancellationTokenSource.Token);
            ConnectStatus?.Invoke(this,ConnectState.Close);
            OnClosed?.Invoke(this, EventArgs.Empty);
        
        }
        // Disposed even when not open, so a socket still connecting is torn down as well.
        _webSocket?.Dispose();
        if (_cancellationTokenSource != null)
        {
            // Also cancels any receive or send still holding this token.
            await _cancellationTokenSource.CancelAsync();
        }
        Logger.Debug("WebSocket closed.");
    }

    /// <summary>
    /// Without a stored URL there is nothing to retry, so the call returns at once; after a
    /// CloseAsync without reconnect the wait ends without connecting.
    /// </summary>
    public async Task ReconnectAsync()
    {
        if (string.IsNullOrEmpty(_currentServerUrl))
        {
            //hostname no config
            return;
        }

        // A fixed 5 s wait with no limit on attempts; each failed ConnectAsync schedules the next
        // one.
        await Task.Delay(TimeSpan.FromMilliseconds(5000));
        if (_closed)
        {
            return;
        }
        await ConnectAsync(_currentServerUrl);
    }

    /// <summary>
    /// Only changes the target of the next ConnectAsync made by ReconnectAsync; an open connection
    /// stays on its old URL until it drops.
    /// </summary>
    public void ResetConnectUrl(string url)
    {
        _currentServerUrl = url;
    }

    /// <summary>
    /// Reports None before the first ConnectAsync has created a socket.
    /// </summary>
    public WebSocketState State => _webSocket?.State ?? WebSocketState.None;
}

/// <summary>
/// ConnectStatus raises Start before each attempt, then Connected or ConnectFail, Fail on a receive
/// error and Close when the connection ends.
/// </summary>
public enum ConnectState
{
    Start,
    Connected,
    ConnectFail,
    Open,
    Fail,
    Close,
    None
}

public enum NEventType
{
    OnConnected,
    OnError,
    ConnectStatus,
    OnClosed,
    DeviceNetState
}
