/*
 * Shows the WMS server connection state in a text block. Once the control is loaded it subscribes
 * to status messages through MApp.RegisterUI, and the handler maps each message's state to a
 * localized string.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace WmsStationUI.Dialogs;

public partial class NetStatusDialog : UserControl
{
    public NetStatusDialog()
    {
        InitializeComponent();
        // The message subscription is made in OnLoaded rather than here, so it waits until the
        // control is loaded.
        Loaded += OnLoaded;
    }

    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
        // The control itself is passed as the recipient, and the handler gets it back as its first
        // argument, unused here.
        WmsServer.Core.MApp.RegisterUI<WmsCircle.Messaging.WmsWebSocketStatusMessage>(this, WmsWebSocketStatusMessage_handler);
    }

    private void WmsWebSocketStatusMessage_handler(UserControl recipient, WmsCircle.Messaging.WmsWebSocketStatusMessage message)
    {
        // Each known state maps to one localized resource string, and a null resource becomes an
        // empty string.
        switch (message.State)
        {
            case WmsCircle.Messaging.WmsStationConnectState.start://开始连接
                TextBlockWmsServerConnectState.Text = WmsLocalization.Assets.ResLanguage.ConnectStateStart ?? "";
                break;
            case WmsCircle.Messaging.WmsStationConnectState.failed://连接失败
                TextBlockWmsServerConnectState.Text = WmsLocalization.Assets.ResLanguage.ConnectStateConnectFail ?? "";
                break;
            case WmsCircle.Messaging.WmsStationConnectState.connected://连接成功
                TextBlockWmsServerConnectState.Text = WmsLocalization.Assets.ResLanguage.ConnectStateConnected ?? "";
                break;
            case WmsCircle.Messaging.WmsStationConnectState.closed://客户端主动断连
                TextBlockWmsServerConnectState.Text = WmsLocalization.Assets.ResLanguage.ConnectStateClose ?? "";
                break;
            case WmsCircle.Messaging.WmsStationConnectState.error://出现异常，等待重连
                // The error state uses ConnectStateFail, a different string from the
                // ConnectStateConnectFail used for failed.
                TextBlockWmsServerConnectState.Text = WmsLocalization.Assets.ResLanguage.ConnectStateFail ?? "";
                break;
            default:
                // Any state value not listed above clears the text.
                TextBlockWmsServerConnectState.Text = "";
                break;
        }
    }

}
