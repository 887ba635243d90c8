using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Ursa.Controls;
using WmsServer.Core;
using WmsServer.Utils;

namespace WmsStationUI.Views;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        ToastUtils.Register(new WindowToastManager(this), new WindowNotificationManager(this), ToastType.WindowToast);
        Closing += (_, _) => NApp.Destroy();
    }
}
