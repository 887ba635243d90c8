using WmsCircle.DataPack.Login;
using WmsCircle.Enums;

namespace WmsCircle.Messaging;

/// <summary>
/// The heartbeat reported an invalid licence; the UI goes to the licence page.
/// </summary>
public class LicenseInvalid : BaseMessage
{
}

/// <summary>
/// Asks the application to shut down.
/// </summary>
public class AppClose : BaseMessage
{
}

/// <summary>
/// Network link state, sent with the previous and the current value.
/// </summary>
public class DeviceNetworkState : BaseMessage
{
    public bool Previous { get; }
    public bool Current { get; }

    public DeviceNetworkState(bool previous, bool current)
    {
        Previous = previous;
        Current = current;
    }

    public bool IsEthernetConnected()
    {
        return Current;
    }
}

/// <summary>
/// Navigates the main panel to a page, with an optional payload for it.
/// </summary>
public class NavUserControl : BaseMessage
{
    public UserControlView UserControlView { get; }
    public object Data { get; }

    public NavUserControl(UserControlView userControlView, object data = null)
    {
        UserControlView = userControlView;
        Data = data;
    }
}

/// <summary>
/// WebSocket connection state for the net-status dialog.
/// </summary>
public class WmsWebSocketStatusMessage : BaseMessage
{
    public WmsStationConnectState State { get; }

    public WmsWebSocketStatusMessage(int state)
    {
        State = (WmsStationConnectState)state;
    }
}

/// <summary>
/// The menu changed; 1 means it has been built.
/// </summary>
public class MenuStatusUpdate : BaseMessage
{
    public int StatusFlag { get; }

    public MenuStatusUpdate(int statusFlag)
    {
        StatusFlag = statusFlag;
    }
}

/// <summary>
/// Login finished with this result.
/// </summary>
public class LoginSuccessState : BaseMessage
{
    public LoginResult LoginResult { get; }

    public LoginSuccessState(LoginResult loginResult)
    {
        LoginResult = loginResult;
    }
}
