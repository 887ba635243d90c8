using WmsCherry.BaseControl;
using WmsStationUI.ViewModels.User;

namespace WmsStationUI.Pages.User;

/// <summary>
/// Login page: user name and password, or card number.
/// </summary>
public partial class UserLogin : UserControlBase<UserLoginViewModel>
{
    public UserLogin()
    {
        InitializeComponent();
        DataContext = new UserLoginViewModel();
    }
}
