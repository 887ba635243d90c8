/*
 * Backs a device lock page: on load it shows this device's id and local IP, and its commands copy
 * text, shut the application down, or send a device-apply request. Sending the request starts a
 * platform-specific button loading state, and the server's apply-result message ends it. When that
 * result marks the device active, the code sends a license message, shows a success toast and
 * reports the device id and IP with a device-start message.
 */
using System.Windows.Input;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Login;
using WmsCircle.DataPack.System;
using WmsCircle.Enums;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.Pages.Base;
using WmsStationUI.Pages.System;

namespace WmsStationUI.ViewModels.System;

public partial class DeviceLockViewModel : BaseUIViewModel<DeviceLock>
{
    [ObservableProperty] private string _currentDeviceId;
    [ObservableProperty] private string _currentDeviceIp;
    [ObservableProperty] private bool _isApplyLoading = false;

    public ICommand RequestDevicePermissionCommand { get; }
    public ICommand CloseApplicationCommand { get; }
    public ICommand CopyIpToClipboardCommand { get; }
    public ICommand CopyRequestToClipboardCommand { get; }

    public DeviceLockViewModel()
    {
        RequestDevicePermissionCommand = new RelayCommand(RequestDevicePermissionCommand_handler);
        CloseApplicationCommand = new RelayCommand(CloseApplicationCommand_handler);
        CopyRequestToClipboardCommand = new RelayCommand<string>(CopyRequestToClipboardCommand_handler);
        CopyIpToClipboardCommand = new RelayCommand<string>(CopyIpToClipboardCommand_handler);
        // The result handler is registered in the constructor, so it is in place before any
        // request can be sent; it posts UI work through Dispatcher.UIThread rather than touching
        // controls directly.
        NApp.Register<DeviceRoleApplyResultMessage>(DeviceRoleApplyResultMessage_handler);
    }

    private void DeviceRoleApplyResultMessage_handler(object sender, DeviceRoleApplyResultMessage e)
    {
        DeviceRole requestResult = e.GetData();
        // 请求设备放开权限指令 回应
        Dispatcher.UIThread.Post((() =>
        {
            // The loading state ends whatever the result, before IsActive is checked.
            ButtonLoading.EndTaskAfter10S(Control.ApplyDeviceRequest);
        }));
        // Only an IsActive above zero counts as granted; zero or less sends nothing further and
        // shows no toast.
        if (requestResult.IsActive > 0)
        {
            // 向设备服务器发送激活指令
            NApp.SendMessage(MessageType.SERVER_SYSTEM_LICENSE);
            // 提示激活成功
            Dispatcher.UIThread.Post(ToastUtils.ShowSuccess);
            // 发送设备信息到服务器
            DeviceStartRequest infoRequest = new DeviceStartRequest(SystemUtils.GetDeviceId(), SystemUtils.GetLocalIp());
            NApp.SendMessage(MessageType.USER_DEVICE_START, infoRequest);
        }
    }

    private void CopyIpToClipboardCommand_handler(string text)
    {
        this.CopyToClipboard(text);
    }

    private void CopyRequestToClipboardCommand_handler(string text)
    {
        this.CopyToClipboard(text);
    }

    private void CloseApplicationCommand_handler()
    {
        SystemUtils.Shutdown();
    }

    private void RequestDevicePermissionCommand_handler()
    {
        // While a loading task is running, a repeated press sends no second request.
        if (!ButtonLoading.IsBusy())
        {
            // Desktop and mobile use different control keys for the loading state; on any other
            // platform no loading starts, but the request is still sent.
            if (WApp.CurrentPlatform == OsPlatform.Windows || WApp.CurrentPlatform == OsPlatform.Linux)
            {
                ButtonLoading.StartTaskAfter10S(Control.ApplyDeviceRequest);
            }
            else if (WApp.CurrentPlatform == OsPlatform.Android || WApp.CurrentPlatform == OsPlatform.Ios)
            {
                ButtonLoading.StartTaskAfter10S(Control.ApplyDeviceRequestMobile);
            }

            DeviceApplyRequest request = new DeviceApplyRequest(SystemUtils.GetDeviceId(), SystemUtils.GetLocalIp(), 1);
            NApp.SendMessage(MessageType.USER_DEVICE_APPLY, request);
        }
    }

    public override void OnLoaded()
    {
        base.OnLoaded();
        // These are read again on every load, so the page always shows the current values.
        CurrentDeviceId = SystemUtils.GetDeviceId();
        CurrentDeviceIp = SystemUtils.GetLocalIp();
    }
}
