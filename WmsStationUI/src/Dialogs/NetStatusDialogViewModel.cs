/*
 * View model for a dialog that shows the WebSocket connection state as localized text and can
 * close itself. UpdateConnectState maps each ConnectState to a ResLanguage string. Both the
 * ReturnToLoginCommand and Close end in OK, which raises RequestClose with true for whatever host
 * subscribed through IDialogContext.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Irihi.Avalonia.Shared.Contracts;
using System;
using System.Windows.Input;
using WmsLocalization.Assets;

namespace WmsStationUI.Dialogs
{
    public partial class NetStatusDialogViewModel : ObservableObject, IDialogContext
    {
        public ICommand ReturnToLoginCommand { get; }
        [ObservableProperty]
        private string _wmsServerConnectStateValue;
        public event EventHandler<object> RequestClose;

        public NetStatusDialogViewModel()
        {
            ReturnToLoginCommand = new RelayCommand(OK);
            // This text shows until UpdateConnectState is first called.
            _wmsServerConnectStateValue = "test";
        }

        public void UpdateConnectState(WmsServer.Core.WebSocket.ConnectState value)
        {
            switch (value)
            {
                case WmsServer.Core.WebSocket.ConnectState.Start:
                    // The ?? "" keeps the bound text from becoming null when a resource lookup
                    // yields null.
                    WmsServerConnectStateValue = ResLanguage.ConnectStateStart ?? "";
                    break;
                case WmsServer.Core.WebSocket.ConnectState.ConnectFail:
                    WmsServerConnectStateValue = ResLanguage.ConnectStateConnectFail ?? "";
                    break;
                case WmsServer.Core.WebSocket.ConnectState.Connected:
                    WmsServerConnectStateValue = ResLanguage.ConnectStateConnected ?? "";
                    break;
                case WmsServer.Core.WebSocket.ConnectState.Close:
                    WmsServerConnectStateValue = ResLanguage.ConnectStateClose ?? "";
                    break;
                case WmsServer.Core.WebSocket.ConnectState.Fail:
                    WmsServerConnectStateValue = ResLanguage.ConnectStateFail ?? "";
                    break;
                default:
                    // Any state not listed above clears the text instead of leaving the previous
                    // one showing.
                    WmsServerConnectStateValue = "";
                    break;
            }
        }
        public void Close()
        {
            // Close goes through the command, so it behaves the same as the user triggering
            // ReturnToLoginCommand.
            ReturnToLoginCommand.Execute(null);
        }
        public void OK()
        {
            // Nothing happens if no listener has subscribed; otherwise the dialog closes with true
            // as its result.
            RequestClose?.Invoke(this, true);
        }
    }
}
