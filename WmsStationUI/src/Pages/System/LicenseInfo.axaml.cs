using Avalonia.Interactivity;
using WmsCherry.BaseControl;
using WmsCircle.Messaging;
using WmsServer.Core;
using WmsStationUI.ViewModels.System;

namespace WmsStationUI.Pages.System;

/// <summary>
/// Shown when the server reports no valid licence; its only way out is closing the program.
/// </summary>
public partial class LicenseInfo : UserControlBase<LicenseInfoViewModel>
{
    public LicenseInfo()
    {
        InitializeComponent();
        DataContext = new LicenseInfoViewModel();
    }

    private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
    {
        MApp.Send(new AppClose());
    }
}
