using System.Collections.ObjectModel;
using System.Net.WebSockets;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Ursa.Controls;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Login;
using WmsCircle.DataPack.System;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsLocalization.Server;
using WmsServer.Config;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.Dialogs;
using WmsStationUI.Pages.Base;
using WmsStationUI.Pages.User;

namespace WmsStationUI.ViewModels.User;

/// <summary>
/// Sends the login, and after a successful one asks for the user's menus, station groups, task
/// statuses and default print templates; the main view opens once all four have arrived.
/// </summary>
public partial class UserLoginViewModel : BaseUIViewModel<UserLogin>
{
    [ObservableProperty] private string _userName;
    [ObservableProperty] private string _password;
    [ObservableProperty] private string _card;
    [ObservableProperty] private bool _isLoginLoading;

    public ObservableCollection<string> UserNames { get; } = [];
    public ICommand LoginCommand { get; }
    public ICommand OpenSettingCommand { get; }
    public ICommand CloseApplicationCommand { get; }

    private int _pendingLists;

    public UserLoginViewModel()
    {
        LoginCommand = new RelayCommand(LoginCommand_handler);
        OpenSettingCommand = new AsyncRelayCommand(OpenSettingCommand_handler);
        CloseApplicationCommand = new RelayCommand(SystemUtils.Shutdown);
    }

    public override void OnLoaded()
    {
        base.OnLoaded();
        UserNames.Clear();
        foreach (var user in UICacheUtils.GetAppCacheConfig()?.LoginUserList ?? [])
        {
            UserNames.Add(user.Name);
        }
        NApp.Register<LoginResultMessage>(this, LoginResultMessage_handler);
        // Each list reply stores its data, then counts down; a null list is stored as empty.
        // ToDictionary throws on a duplicate id, and that reply is then not counted.
        NApp.Register<MenuResult>(this, (_, e) => ListArrived(() => UApp.Menus = (e.GetData() ?? []).ToDictionary(m => m.MenuID)));
        NApp.Register<StationGroupResult>(this, (_, e) => ListArrived(() => UApp.StationGroups = (e.GetData() ?? [])
            .GroupBy(g => g.WorkTypeID).ToDictionary(g => g.Key, g => (List<StationGroup>?)g.ToList())));
        NApp.Register<TaskStatusResult>(this, (_, e) => ListArrived(() => UApp.TaskStatusMap = (e.GetData() ?? []).ToDictionary(t => t.TaskStatusID)));
        NApp.Register<TaskTypeDefaultPrintTemplateMessage>(this, (_, e) => ListArrived(() => UApp.SetPrintTemplates(e.GetData() ?? [])));
        // Coming back from ForceUserLogin with the force flag set: the stored request goes out again.
        if (UApp.LoginRequest is { Force: 1 })
        {
            UserName = UApp.LoginRequest.UserName;
            SendLogin(UApp.LoginRequest);
        }
    }

    public override void OnUnLoaded()
    {
        base.OnUnLoaded();
        NApp.UnRegister(this);
    }

    private void LoginCommand_handler()
    {
        LoginRequest request;
        // A card wins over the user name and password when both are filled. A password of only
        // spaces is accepted.
        if (!string.IsNullOrWhiteSpace(Card))
        {
            request = new LoginRequest(Card);
        }
        else if (!string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrEmpty(Password))
        {
            request = new LoginRequest(UserName, Password);
        }
        else
        {
            ToastUtils.ShowWarningIsNotNull();
            return;
        }
        request.DeviceId = SystemUtils.GetDeviceId();
        SendLogin(request);
    }

    private void SendLogin(LoginRequest request)
    {
        // Without a connection the request would not go out and no reply would end the loading.
        if (NApp.GetState() != WebSocketState.Open)
        {
            ToastUtils.ShowWarning($"{ResLanguage.WmsServer}: {ResLanguage.Disconnected}");
            return;
        }
        // Stored so the force-login page can resend it, and so a successful reply can cache the
        // user name.
        UApp.LoginRequest = request;
        IsLoginLoading = true;
        NApp.SendMessage(MessageType.USER_LOGIN, request);
    }

    private void LoginResultMessage_handler(object sender, LoginResultMessage e)
    {
        // Loading ends on any reply, whether it succeeds or not.
        IsLoginLoading = false;
        var result = e.GetData();
        if (result?.Result == StationTaskStatus.LOGIN_CURRENT_ACCOUNT_IS_ONLINE.ToString())
        {
            UApp.NavUserControl(UserControlView.ForceUserLogin, result);
            return;
        }
        if (e.result != ResultStatus.SUCCESS.ToString() || result?.Result != StationTaskStatus.LOGIN_SUCCESS.ToString())
        {
            // Shows the login result code, or the envelope status if there is none.
            ToastUtils.ShowWarning(result?.Result ?? e.result);
            return;
        }
        UApp.LoginResult = result;
        // Force is cleared so that returning to this page does not log in again by itself.
        UApp.LoginRequest.Force = 0;
        if (UApp.LoginRequest.UserName != null)
        {
            // Only logins with a user name are added to the cached list.
            UICacheUtils.SaveUser(UApp.LoginRequest.UserName);
        }
        // Set before the four requests go out, so no reply can count down before the counter is
        // reset.
        _pendingLists = 4;
        NApp.SendMessage(MessageType.USER_ROLE_MENU);
        NApp.SendMessage(MessageType.USER_ROLE_STATION_GROUP);
        NApp.SendMessage(MessageType.SERVER_USER_TASK_STATUS_LIST);
        NApp.SendMessage(MessageType.SERVER_USER_TASK_TYPE_DEFAULT_PRINT_TEMPLATE_LIST);
    }

    private void ListArrived(Action store)
    {
        store();
        // Fires on the fourth reply. An extra reply drives the count below 0 and does not open the
        // view again.
        if (--_pendingLists == 0)
        {
            MApp.Send(new LoginSuccessState(UApp.LoginResult));
            UApp.NavUserControl(UserControlView.MainView);
        }
    }

    /// <summary>
    /// On OK the settings are saved, the language applied and the connection made again to the
    /// saved address.
    /// </summary>
    private async Task OpenSettingCommand_handler()
    {
        var setting = new LoginSettingDialogViewModel();
        var result = await OverlayDialog.ShowModal<LoginSettingDialog, LoginSettingDialogViewModel>(setting,
            options: DialogUtils.CreateDefaultOptions(ResLanguage.WmsSetting));
        if (result != DialogResult.OK)
        {
            return;
        }
        // Port and group id must be whole numbers; otherwise nothing is saved.
        if (!int.TryParse(setting.GetServerPort(), out var port) || !int.TryParse(setting.GetStationGroupId(), out var groupId))
        {
            ToastUtils.ShowWarningIsNotNull();
            return;
        }
        ConfigUtils.SaveWmsServer(setting.GetServerIp(), port, setting.GetUseSSL(), groupId,
            setting.GetSelectStationType(), setting.GetLanguageCode());
        LanguageManager.SetLanguage(setting.GetLanguageCode());
        // The new URL is set before the close, so the connection made again uses the saved
        // address.
        NApp.ResetConnectUrl();
        NApp.CloseAsync();
    }
}
