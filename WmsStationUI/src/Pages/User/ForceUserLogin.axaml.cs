using WmsCherry.BaseControl;
using WmsStationUI.ViewModels.User;

namespace WmsStationUI.Pages.User;

/// <summary>
/// Shown when the account is online elsewhere; its Tag holds the LoginResult of the refused login.
/// </summary>
public partial class ForceUserLogin : UserControlBase<ForceUserLoginViewModel>
{
    public ForceUserLogin()
    {
        InitializeComponent();
        DataContext = new ForceUserLoginViewModel();
    }
}
