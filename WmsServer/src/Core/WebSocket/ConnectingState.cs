/*
 * Pairs a connection state with display text for connection and network event handlers; the
 * one-argument constructor leaves Info empty.
 */
namespace WmsServer.Core.WebSocket;

public class ConnectingState
{
    public string Info { get; set; }

    public ConnectState State { get; set; }

    public ConnectingState(ConnectState state)
    {
        this.State = state;
        this.Info = string.Empty;
    }

    public ConnectingState(ConnectState state, string info)
    {
        this.State = state;
        this.Info = info;
    }
}
