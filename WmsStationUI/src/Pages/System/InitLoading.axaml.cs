using Avalonia.Controls;
using WmsServer.Core.WebSocket;
using WmsStationUI.Dialogs;

namespace WmsStationUI.Pages.System;

/// <summary>
/// Start-up page: the connection state and the text of the check in progress.
/// </summary>
public partial class InitLoading : UserControl
{
    public InitLoading()
    {
        InitializeComponent();
    }

    public void UpdateCheckState(string text)
    {
        TextBlockCheckState.Text = text;
    }

    /// <summary>
    /// Shows the state in the words the network-status dialog uses.
    /// </summary>
    public void UpdateConnectState(ConnectState state)
    {
        var status = new NetStatusDialogViewModel();
        status.UpdateConnectState(state);
        TextBlockConnectState.Text = status.WmsServerConnectStateValue;
    }
}
