namespace WmsCircle.Messaging;

/// <summary>
/// Base of every in-process message sent through MApp. It holds no state, so payload classes that
/// derive from it serialise as before.
/// </summary>
public abstract class BaseMessage
{
}

/// <summary>
/// Connection state relayed to the net-status dialog. Values mirror ConnectState, since the message
/// is built from its ordinal.
/// </summary>
public enum WmsStationConnectState
{
    start = 0,
    connected = 1,
    failed = 2,
    open = 3,
    error = 4,
    closed = 5,
    none = 6
}
