/*
 * Runs the station's start-up checks and its response to lost connections, mostly by swapping the
 * first control in MainPanel. Each reply sends the next request: a Connected state sends
 * USER_DEVICE_START, the role reply SERVER_SYSTEM_LICENSE, the licence reply MQ_SERVER_STATUS, the
 * consumer reply SERVER_GET_CONFIG_REQUEST, and the config reply loads UserLogin. A failed check
 * loads LicenseInfo, DeviceLock or VersionUpdate, and the chain stops there. Once LoginResult
 * holds LOGIN_SUCCESS, a connection drop opens a NetStatusDialog tracked by
 * _netStatusDialogViewModel and _cancellationTokenSource. Reconnection closes that dialog and
 * re-sends the stored login request.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Ursa.Controls;
using WmsCherry.BaseModel;
using WmsCircle.Config;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Login;
using WmsCircle.DataPack.MqServer;
using WmsCircle.DataPack.System;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Config;
using WmsServer.Core;
using WmsServer.Core.WebSocket;
using WmsServer.Utils;
using WmsStationUI.Dialogs;
using WmsStationUI.Pages.System;
using WmsStationUI.Pages.User;
using WmsStationUI.Views;

namespace WmsStationUI.ViewModels;

public partial class MainUIViewModel : BaseViewModel<MainUI>
{
    [ObservableProperty] private bool _isLoadingUserInfo;
    /// <summary>
    /// Cancelling this token ends the open NetStatusDialog's modal wait. A new source is made each
    /// time a dialog opens, because a cancelled source stays cancelled.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource=new();

    public MainUIViewModel()
    {
    }

    public override void OnLoaded()
    {
        base.OnLoaded();
        // The MApp handlers are registered with this view model as recipient. The NApp handlers
        // below receive the server replies that move start-up along.
        MApp.RegisterUI<DeviceNetworkState>(this,DeviceNetworkState_handler);
        MApp.RegisterUI<LicenseInvalid>(this, LicenseInvalid_handler);
        MApp.Register<AppClose>(this,CloseApplicationCommand_handler);
                
        NApp.Register(NEventType.ConnectStatus, WmsWebSocket_ConnectStatus);
        NApp.Register<DeviceRoleMessage>(DeviceRoleMessage_handler);
        NApp.Register<SystemLicenseItemMessage>(SystemLicenseItemMessage_handler);
        NApp.Register<ConfigItemsMessage>(Config_ApiResultEvent);
        NApp.Register<ReLoginResultMessage>(ReLoginResultMessage_handler);
        NApp.Register<ConsumerStatusResultMessage>(ConsumerItemsResult_handler);
        MApp.RegisterUI<NavUserControl>(this, NavUserControl_handler);
        // Called last, so every handler above is in place before the first connection state or
        // reply arrives.
        NApp.StartConnectToWms();
    }

    private void CloseApplicationCommand_handler(ObservableObject recipient, AppClose message)
    {
       SystemUtils.Shutdown();
    }

    private void ConsumerItemsResult_handler(object? sender, ConsumerStatusResultMessage e)
    {
        MqConsumerStatus msg = e.GetData();
        // Two consumer items are expected. Any other count only shows the warning with its
        // WarningCode on InitLoading, and start-up still goes on.
        if (msg.ConsumerItems.Count != 2)
        {
            Dispatcher.UIThread.Post(() =>
            {
                UpdateInitLoading(@$"{ResLanguage.MqServerStatusWarning} [{msg.WarningCode}]");
            });
        }
        // The consumer check is the last before the server configuration, whose reply ends start-up.
        NApp.SendMessage(MessageType.SERVER_GET_CONFIG_REQUEST);
    }

    private void NavUserControl_handler(ObservableObject recipient, NavUserControl message)
    {
        Control.LoadUserControl(message);
    }

    private void ReLoginResultMessage_handler(object? sender, ReLoginResultMessage e)
    {
        LoginResult msg = e.GetData();
        // ResultCode 1 means success, and only then is the stored LoginResult replaced. A failed
        // re-login keeps the earlier result, whose Result still decides how ConnectStatus routes
        // connection changes.
        if (msg.ResultCode == 1)
        {
            UApp.LoginResult = msg;
            ToastUtils.ShowSuccess(msg.Result);
        }
        else
        {
            ToastUtils.ShowWarning(msg.Result);
        }
    }

    private void Config_ApiResultEvent(object? sender, ConfigItemsMessage e)
    {
        var configs = e.ToList<ConfigItem>();
        // An empty config list loads nothing and sends no further request, so start-up stays on
        // InitLoading.
        if (configs.Count > 0)
        {
            // The config is loaded on the calling thread before UserLogin is posted to the UI
            // thread.
            WmsConfig.LoadConfig(configs);
            Dispatcher.UIThread.Post(() =>
            {
                Control.LoadUserControl(UserControlView.UserLogin);
            });
        }
    }

    private void LicenseInvalid_handler(ObservableObject recipient, LicenseInvalid message)
    {
        // Skipped when the panel is empty, while UserLogin shows, or when LicenseInfo is already
        // shown, so a repeated notice does not reload it.
        if (Control.MainPanel.Children.Count == 0) return;
        var firstControl= Control.MainPanel.Children[0];
        if(firstControl is UserLogin) return;
        if (firstControl is LicenseInfo) return;
        Control.LoadUserControl(UserControlView.LicenseInfo);
    }

    /// <summary>
    /// Writes a progress line to InitLoading only. With an empty panel or any other first control,
    /// the text is dropped.
    /// </summary>
    private void UpdateInitLoading(string state)
    {
        if (Control.MainPanel.Children.Count == 0) return;
        var firstControl= Control.MainPanel.Children[0];
        if(firstControl is UserLogin) return;
        if (firstControl is InitLoading)
        {
            (firstControl as InitLoading)!.UpdateCheckState(state);
        }
    }
    
    private void WmsWebSocket_ConnectStatus(object? sender, ConnectingState e)
    {
        // With no network at all, the state is neither broadcast nor shown;
        // DeviceNetworkState_handler covers that case with DeviceNoNetwork.
        if (!SystemUtils.IsNetworkConnected())
        {
            return;
        }
        // Broadcasts the state as its integer value to other listeners.
        MApp.Send(new WmsWebSocketStatusMessage((int) e.State));
        Dispatcher.UIThread.Post(() =>
        {
            if (Control.MainPanel.Children.Count == 0) return;
            var firstControl= Control.MainPanel.Children[0];
            // While UserLogin shows, connection changes neither alter the panel nor open the
            // dialog.
            if(firstControl is UserLogin) return;
            // The startup path runs unless LoginResult.Result equals the LOGIN_SUCCESS name. In that
            // case connection changes go to the overlay dialog instead.
            if (string.IsNullOrEmpty(UApp.LoginResult.Result)||!UApp.LoginResult.Result.Equals(StationTaskStatus.LOGIN_SUCCESS.ToString()))
            {
                // Any other control, such as DeviceNoNetwork or LicenseInfo, is replaced by
                // InitLoading, so start-up runs again from the connection step.
                if (!(firstControl is InitLoading))
                {
                    Control.LoadUserControl(UserControlView.InitLoading);
                }
                // Read again because LoadUserControl may just have replaced the first child.
                firstControl=Control.MainPanel.Children[0];
                if (firstControl is InitLoading)
                {
                    (firstControl as InitLoading)!.UpdateConnectState(e.State);
                    // Each Connected state here restarts the chain with USER_DEVICE_START,
                    // carrying the device id, IP, main version and OS details.
                    if (e.State == ConnectState.Connected)
                    {
                        var deviceStartMessage =new DeviceStartRequest(SystemUtils.GetDeviceId(), SystemUtils.GetLocalIp(),
                            VersionUtils.GetMainVersion(), SystemUtils.GetOsLanguage(),
                            SystemUtils.GetOsName(),
                            SystemUtils.GetOsVersion());
                        NApp.SendMessage(MessageType.USER_DEVICE_START, deviceStartMessage);
                        UpdateInitLoading(ResLanguage.CheckDeviceRoleTips);
                    }
                }
            }
            else
            {
                if (e.State != ConnectState.Connected)
                {
                    // A null field means no dialog is open. The first non-connected state opens
                    // one, and later ones only update it.
                    if (_netStatusDialogViewModel ==null)
                    {
                        _cancellationTokenSource = new CancellationTokenSource();
                        _netStatusDialogViewModel=new NetStatusDialogViewModel();
                        // Not awaited, so this handler returns while the modal stays open. What
                        // follows the dialog's end is handled in ShowConnectIsErrorDialog.
                        ShowConnectIsErrorDialog();
                    }
                    else
                    {
                        _netStatusDialogViewModel.UpdateConnectState(e.State);
                    }
                }else if (e.State == ConnectState.Connected)
                {
                    if (_netStatusDialogViewModel!=null)
                    {
                        // CancelAsync is not awaited. Clearing the field here lets the next outage
                        // open a fresh dialog even before ShowConnectIsErrorDialog resumes.
                        _cancellationTokenSource.CancelAsync();
                        _netStatusDialogViewModel = null;
                    }

                    // The stored request is re-sent on reconnection, and its reply reaches
                    // ReLoginResultMessage_handler.
                    if (UApp.LoginRequest != null)
                    {
                        NApp.SendMessage(MessageType.RE_LOGIN, UApp.LoginRequest);
                    }
                }
            }
        });
    }
    /// <summary>
    /// Non-null while a connection-error dialog is open. ConnectStatus uses it as that flag and
    /// passes later states to it.
    /// </summary>
    private NetStatusDialogViewModel? _netStatusDialogViewModel;
    
    private async Task ShowConnectIsErrorDialog()
    {
        // Placed at the bottom right, not full screen, draggable, with a close button and no
        // resizing.
        var modalOption=new OverlayDialogOptions
        {
            FullScreen = false,
            HorizontalAnchor = HorizontalPosition.Right,
            VerticalAnchor = VerticalPosition.Bottom,
            HorizontalOffset = null,
            Title=null,
            CanDragMove = true,
            IsCloseButtonVisible = true,
            VerticalOffset = null,
            CanLightDismiss = false,
            CanResize = false
        };
        // Light dismiss is off, so this await ends only through the close button or token
        // cancellation. Either way the next outage opens a new dialog, and Home is loaded at once, so a
        // connection state already queued finds Home and cannot open a second dialog.
        await OverlayDialog.ShowCustomModal<NetStatusDialog, NetStatusDialogViewModel, object>(_netStatusDialogViewModel!,
            options: modalOption,cancellationToken:_cancellationTokenSource.Token);
        // Clearing the field lets the next outage open a new dialog, and UserLogin then replaces
        // the current page.
        _netStatusDialogViewModel = null;
        Control.LoadUserControl(UserControlView.UserLogin);
    }
    
    private void DeviceNetworkState_handler(ObservableObject recipient, DeviceNetworkState message)
    {
        if (Control.MainPanel.Children.Count == 0) return;
        var firstControl= Control.MainPanel.Children[0];
        if(firstControl is UserLogin) return;
        // When Ethernet is lost, DeviceNoNetwork is shown unless it is already shown.
        if (!message.IsEthernetConnected())
        {
            if (!(firstControl is DeviceNoNetwork))
            {
                Control.LoadUserControl(UserControlView.DeviceNoNetwork);
            }
        }
        else
        {
            // On recovery only DeviceNoNetwork is replaced, by InitLoading; any other page stays.
            if (firstControl is DeviceNoNetwork)
            {
                Control.LoadUserControl(UserControlView.InitLoading);
            }
        }
    }

    private void SystemLicenseItemMessage_handler(object? sender, SystemLicenseItemMessage e)
    {
        var licenseItem = e.GetData();
        // An empty expireDate counts as no licence and shows LicenseInfo.
        if (!string.IsNullOrEmpty(licenseItem.expireDate))
        {
            // DateTime.Parse reads the text with the current culture and throws on text it cannot
            // read. An expiry earlier than the local time now shows LicenseInfo and ends start-up.
            if (DateTime.Parse(licenseItem.expireDate) < DateTime.Now)
            {
                Dispatcher.UIThread.Post(() =>
                {
                    Control.LoadUserControl(UserControlView.LicenseInfo);
                });
            }
            else
            {
                // A valid licence moves on to the message-queue server status check.
                NApp.SendMessage(MessageType.MQ_SERVER_STATUS);
                Dispatcher.UIThread.Post(() =>
                {
                    UpdateInitLoading(ResLanguage.CheckConfigTips);
                });
            }
        }
        else
        {
            Dispatcher.UIThread.Post(() =>
            {
                Control.LoadUserControl(UserControlView.LicenseInfo);
            });
        }
    }

    private void DeviceRoleMessage_handler(object? sender, DeviceRoleMessage e)
    {
        // A payload equal to LicenseUtils.InvalidLicense shows LicenseInfo instead of being read
        // as a role.
        if (!e.data.Equals(LicenseUtils.InvalidLicense))
        {
            var role = e.GetData();
            // An IsActive of zero or less locks the device and stops start-up.
            if (role.IsActive <= 0)
            {
                Dispatcher.UIThread.Post(() =>
                {
                    Control.LoadUserControl(UserControlView.DeviceLock);
                });
           
                return;
            }

            Dispatcher.UIThread.Post(() =>
            {
                UpdateInitLoading(ResLanguage.CheckVersionTips);
            });
            
            foreach (var component in WApp.GetComponentVersions())
            {
                // The first eight characters of the compile version and of StationClient are read
                // as numbers. Substring throws on a shorter string, and Convert.ToInt64 throws on
                // non-digits. Example: 12345678 against a server value of 12345679 loads
                // VersionUpdate, while an equal or greater value sends the licence request.
                long itemBy = Convert.ToInt64(VersionUtils.GetCompileVersion(component.CompilerOptions.CompileTime).Substring(0,8));
                // A null StationClient or the value FileCache skips the comparison and goes
                // straight to the licence request.
                if (role.StationClient != null && !role.StationClient.Equals("FileCache"))
                {
                    long serverItemBy = Convert.ToInt64(role.StationClient.Substring(0,8)); 
                    // Components come oldest first. One older than the server shows VersionUpdate
                    // and stops start-up there; otherwise the first component sends the licence
                    // request and ends the loop. With no components nothing is sent.
                    if (itemBy < serverItemBy)
                    {
                        Dispatcher.UIThread.Post(() =>
                        {
                            Control.LoadUserControl(UserControlView.VersionUpdate);
                        });
                        return;
                    }
                    else
                    {
                        NApp.SendMessage(MessageType.SERVER_SYSTEM_LICENSE);
                        Dispatcher.UIThread.Post(() =>
                        {
                            UpdateInitLoading(ResLanguage.CheckLicenseTips);
                        });
                        break;
                    }
                }
                else
                {
                    NApp.SendMessage(MessageType.SERVER_SYSTEM_LICENSE);
                    Dispatcher.UIThread.Post(() =>
                    {
                        UpdateInitLoading(ResLanguage.CheckLicenseTips);
                    });
                    break;
                }
            }
        }
        else
        {
            Dispatcher.UIThread.Post(() =>
            {
                Control.LoadUserControl(UserControlView.LicenseInfo);
            });
        }
    }
}
