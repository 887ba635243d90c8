using Avalonia.Controls;
using WmsCherry.BaseControl;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsStationUI.Pages.System;
using WmsStationUI.Pages.User;
using WmsStationUI.ViewModels;

namespace WmsStationUI.Views;

/// <summary>
/// The window's content: shows one page at a time, starting with the start-up checks.
/// </summary>
public partial class MainUI : UserControlBase<MainUIViewModel>
{
    public MainUI()
    {
        InitializeComponent();
        // The first page must be in place before the view model starts the connection.
        LoadUserControl(UserControlView.InitLoading);
        DataContext = new MainUIViewModel();
    }

    public void LoadUserControl(UserControlView view)
    {
        Show(CreatePage(view));
    }

    /// <summary>
    /// Shows the page with the message's payload as its Tag.
    /// </summary>
    public void LoadUserControl(NavUserControl nav)
    {
        var page = CreatePage(nav.UserControlView);
        if (page != null)
        {
            page.Tag = nav.Data;
        }
        Show(page);
    }

    private Control CreatePage(UserControlView view) => view switch
    {
        UserControlView.MainView => new MainView { DataContext = NewMainViewViewModel() },
        UserControlView.UserLogin => new UserLogin(),
        UserControlView.DeviceLock => new DeviceLock(),
        UserControlView.VersionUpdate => new VersionUpdate(),
        UserControlView.LicenseInfo => new LicenseInfo(),
        UserControlView.InitLoading => new InitLoading(),
        UserControlView.DeviceNoNetwork => new DeviceNoNetwork(),
        UserControlView.ForceUserLogin => new ForceUserLogin(),
        _ => null
    };

    /// <summary>
    /// A fresh main view model, so its menu is built from the role menus of the login just made.
    /// </summary>
    private MainViewViewModel NewMainViewViewModel()
    {
        var window = (MainWindowViewModel)TopLevel.GetTopLevel(this)!.DataContext!;
        window.MainViewViewModel = new MainViewViewModel();
        return window.MainViewViewModel;
    }

    private void Show(Control page)
    {
        if (page == null)
        {
            return;
        }
        MainPanel.Children.Clear();
        MainPanel.Children.Add(page);
    }
}
