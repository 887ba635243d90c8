/*
 * Backs a login view that shows two session identifiers from a LoginResult and offers to repeat
 * the login with the force flag set, copy text to the clipboard, or shut the application down.
 * OnLoaded takes the LoginResult from the control's Tag and fills the bound properties. The force
 * command sets UApp.LoginRequest.Force and navigates to the UserLogin control. Two handlers report
 * a LoginResult through toasts; one also stores it in UApp.LoginResult and the other sends it in a
 * LoginSuccessState message.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Login;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.Pages.Base;
using WmsStationUI.Pages.User;

namespace WmsStationUI.ViewModels.User
{
    public partial class ForceUserLoginViewModel : BaseUIViewModel<ForceUserLogin>
    {
        /// <summary>
        /// The toolkit generates bindable OnlineIpAddress, SelfIpAddress and IsRequestLoading
        /// properties from these fields; OnLoaded fills the two address properties with session
        /// IDs.
        /// </summary>
        [ObservableProperty]
        private string _onlineIpAddress;

        [ObservableProperty]
        private string _selfIpAddress;
        [ObservableProperty]
        private bool _isRequestLoading;

        public ICommand RequestForceLoginCommand { get; }
        public ICommand CloseApplicationCommand { get; }
        public ICommand CopyIpToClipboardCommand { get; }
        public ICommand CopyRequestToClipboardCommand { get; }
        /// <summary>
        /// Assigned in OnLoaded from the control's Tag; null until then.
        /// </summary>
        private LoginResult _loginResult;
        public ForceUserLoginViewModel()
        {
            RequestForceLoginCommand = new RelayCommand(RequestForceLoginCommand_handler);
            CloseApplicationCommand = new RelayCommand(CloseApplicationCommand_handler);
            CopyRequestToClipboardCommand = new RelayCommand<string>(CopyRequestToClipboardCommand_handler);
            CopyIpToClipboardCommand = new RelayCommand<string>(CopyIpToClipboardCommand_handler);
        }
        private void LoginComplete_handler(object sender, object e)
        {
            MApp.Send(new LoginSuccessState(UApp.LoginResult));
            ToastUtils.ShowSuccess(UApp.LoginResult.Result);
        }

        /// <summary>
        /// Two strings are checked: e.result picks the success or warning toast, and the inner
        /// Result must equal the LOGIN_SUCCESS name before the result is stored in
        /// UApp.LoginResult. A success message with any other Result only shows a toast.
        /// </summary>
        private void WebSocket_LoginResult(object sender, LoginResultMessage e)
        {
            LoginResult result = e.GetData();
            if (e.result.Equals(ResultStatus.SUCCESS.ToString()))
            {
                if (result.Result.Equals(StationTaskStatus.LOGIN_SUCCESS.ToString()))
                {
                    UApp.LoginResult = result;
                }
                ToastUtils.ShowSuccess(result.Result);
            }
            else
            {
                ToastUtils.ShowWarning(result.Result);
            }
        }
        private void CopyIpToClipboardCommand_handler(string text) => CopyToClipboard(text);

        private void CopyRequestToClipboardCommand_handler(string text) => CopyToClipboard(text);

        private void CloseApplicationCommand_handler() => SystemUtils.Shutdown();

        private void RequestForceLoginCommand_handler()
        {
            // Does nothing while ButtonLoading.IsBusy() is true.
            if (ButtonLoading.IsBusy()) return;
            // Force is set on the shared UApp.LoginRequest before navigating, so the request
            // already carries Force 1 when the UserLogin control is shown.
            UApp.LoginRequest.Force = 1;
            IsRequestLoading = true;
            UApp.NavUserControl(UserControlView.UserLogin);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Tag must hold a LoginResult by this point; any other value makes the as-cast yield
            // null and the next line throw.
            _loginResult = Control.Tag as LoginResult;
            SelfIpAddress = _loginResult.SelfSessionId;
            // A null online session shows the localized UnAssign text instead of an empty field.
            OnlineIpAddress = _loginResult.OnlineSessionId == null ? ResLanguage.UnAssign : _loginResult.OnlineSessionId;
        }

    }
}
