using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Ursa.Controls;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.ViewModels;

namespace WmsStationUI.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        DataContext = new MainWindowViewModel();
        ToastUtils.Register(new WindowToastManager(this), new WindowNotificationManager(this), ToastType.WindowToast);
        // NApp.Destroy also runs on application exit, so it is called on both paths.
        Closing += (_, _) => NApp.Destroy();
    }
}
