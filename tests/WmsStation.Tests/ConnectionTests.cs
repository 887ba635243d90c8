/*
 * Tests the station's WebSocket client. NApp's routing of sent requests and received replies is
 * checked over one shared connection to a LoopbackPeer that plays the server. ConnectManager's
 * sending while closed and its closing are checked on connections of their own. The fixture
 * connects NApp once for the whole class and destroys it when the class is done, so a handler
 * registered by one test stays registered while the later tests run.
 */
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json.Linq;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Login;
using WmsCircle.DataPack.System;
using WmsServer.Core;
using WmsServer.Core.WebSocket;
using Xunit;

namespace WmsStation.Tests;

/// <summary>
/// NApp connected, as the program starts it, to a loopback peer that plays the server.
/// </summary>
public sealed class ConnectedApp : IDisposable
{
    public readonly LoopbackPeer Peer = new();

    /// <summary>
    /// A constructor cannot await, so it blocks until the app is connected; every test then starts
    /// on an open connection.
    /// </summary>
    public ConnectedApp() => Peer.ConnectAppAsync().Wait();

    public void Dispose()
    {
        NApp.Destroy();
        Peer.Dispose();
    }
}

public class ConnectionTests(ConnectedApp app) : IClassFixture<ConnectedApp>
{
    private class Screen : ObservableObject
    {
    }

    /// <summary>
    /// Builds a server reply as a $$ raw string, where single braces are literal and {{...}}
    /// interpolates. Reply("HEARTBEAT", "{\"PauseStatus\":0}") gives
    /// {"msgId":"1","result":"SUCCESS","isZip":0,"messageType":"HEARTBEAT","data":{"PauseStatus":0}},
    /// with data inserted as raw JSON and not as a quoted string.
    /// </summary>
    private static string Reply(string messageType, string data) =>
        $$"""{"msgId":"1","result":"SUCCESS","isZip":0,"messageType":"{{messageType}}","data":{{data}}}""";

    [Fact]
    public async Task RequestIsSentAndItsReplyReachesTheRegisteredHandler()
    {
        // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on the
        // thread that delivers the message.
        var reply = new TaskCompletionSource<DeviceRoleMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        NApp.Register<DeviceRoleMessage>((sender, message) => reply.TrySetResult(message));

        NApp.SendMessage(MessageType.USER_DEVICE_START, new DeviceStartRequest("00AA11BB22CC", "127.0.0.1"));
        var sent = JObject.Parse(await app.Peer.Next("USER_DEVICE_START"));
        Assert.Equal("00AA11BB22CC", (string)sent["data"]!["DeviceId"]);
        Assert.False(string.IsNullOrEmpty((string)sent["msgId"]));

        await app.Peer.Send(Reply("USER_DEVICE_START", """{"DeviceId":"00AA11BB22CC","IsActive":1}"""));
        var message = await reply.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(1, message.GetData().IsActive);
    }

    [Fact]
    public async Task MalformedMessagesAreDroppedAndTheNextStillArrives()
    {
        var reply = new TaskCompletionSource<DeviceRoleMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        NApp.Register<DeviceRoleMessage>(MessageType.USER_DEVICE_APPLY, (sender, message) => reply.TrySetResult(message));

        // A text that is not JSON and a type the app does not know go first; the reply after them
        // still reaching its handler shows neither one ends the receive loop.
        await app.Peer.Send("not json at all");
        await app.Peer.Send("""{"messageType":"NO_SUCH_TYPE","data":{}}""");
        await app.Peer.Send(Reply("USER_DEVICE_APPLY", """{"IsActive":2}"""));

        var message = await reply.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(2, message.GetData().IsActive);
    }

    [Fact]
    public async Task MessagesLongerThanTheBufferOrSentInFramesArriveWhole()
    {
        var ids = Channel.CreateUnbounded<string>();
        NApp.Register<DeviceRoleMessage>(MessageType.USER_DEVICE_APPLY, (sender, message) => ids.Writer.TryWrite(message.GetData().DeviceId));
        // '库' takes three bytes in UTF-8, so this id is about 150,000 bytes and the message has to
        // be put together from many reads.
        var longId = new string('库', 50000);
        var framed = Reply("USER_DEVICE_APPLY", """{"DeviceId":"库位"}""");

        await app.Peer.Send(Reply("USER_DEVICE_APPLY", $$"""{"DeviceId":"{{longId}}"}"""));
        // The split point is the byte count of the text before the first '库' plus one. That puts
        // the cut one byte into that character's three bytes, so the second message only decodes
        // to "库位" if the frames are joined as bytes before decoding.
        await app.Peer.SendInTwoFrames(framed, Encoding.UTF8.GetByteCount(framed[..framed.IndexOf('库')]) + 1);

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        // The channel keeps arrival order, so the long id has to come first.
        Assert.Equal(longId, await ids.Reader.ReadAsync(timeout.Token));
        Assert.Equal("库位", await ids.Reader.ReadAsync(timeout.Token));
    }

    [AvaloniaFact]
    public async Task RecipientHandlersRunOnTheUiThreadUntilUnRegistered()
    {
        var first = new Screen();
        var second = new Screen();
        var firstCalls = new List<bool>();
        var secondCalls = 0;
        // The first recipient records whether each call ran on the UI thread.
        NApp.Register<HeartbeatMessage>(first, (sender, message) => firstCalls.Add(Dispatcher.UIThread.CheckAccess()));
        NApp.Register<HeartbeatMessage>(second, (sender, message) => secondCalls++);

        await app.Peer.Send(Reply("HEARTBEAT", """{"PauseStatus":0}"""));
        // Waits on the second recipient's count, because the first one is unregistered before the
        // next heartbeat.
        await Until(() => secondCalls == 1);
        NApp.UnRegister(first);
        await app.Peer.Send(Reply("HEARTBEAT", """{"PauseStatus":1}"""));
        await Until(() => secondCalls == 2);

        // A single true shows the first handler ran once, on the UI thread, and not again after
        // UnRegister.
        Assert.Equal([true], firstCalls);
        // Unregisters so heartbeats arriving later on the shared connection do not reach this
        // test's handlers.
        NApp.UnRegister(second);
    }

    private static async Task Until(Func<bool> done)
    {
        // Up to 200 polls of 25 ms, about five seconds.
        for (var i = 0; i < 200 && !done(); i++)
        {
            await Task.Delay(25);
        }
        Assert.True(done());
    }

    [Fact]
    public async Task SendingWhileClosedDoesNotThrow()
    {
        var manager = new ConnectManager();
        // Called with a null first argument on a manager that never connected; the test passes as
        // long as no exception escapes.
        await manager.SendMessageAsync(null, new MessageRequest(MessageType.HEARTBEAT));
        manager.ResetConnectUrl("ws://127.0.0.1:1/station");
        await manager.CloseAsync();
        Assert.NotEqual(System.Net.WebSockets.WebSocketState.Open, manager.State);
    }
}

/// <summary>
/// A connection of its own, so its wait does not run on the shared connection's heartbeat clock.
/// </summary>
public class ConnectionCloseTests
{
    [Fact]
    public async Task AClosedConnectionIsNotMadeAgain()
    {
        using var peer = new LoopbackPeer();
        var manager = new ConnectManager();
        manager.ResetConnectUrl($"ws://127.0.0.1:{peer.Port}/station");
        await manager.ConnectAsync();
        Assert.Equal(WebSocketState.Open, manager.State);

        await manager.CloseAsync();
        // Waits seven seconds after the close, then the state must still not be Open, so the
        // manager has not connected again by itself.
        await Task.Delay(TimeSpan.FromSeconds(7));
        Assert.NotEqual(WebSocketState.Open, manager.State);
    }
}
