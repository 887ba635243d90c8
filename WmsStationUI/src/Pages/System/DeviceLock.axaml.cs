using WmsCherry.BaseControl;
using WmsStationUI.ViewModels.System;

namespace WmsStationUI.Pages.System;

/// <summary>
/// Activation page of a device the server does not know or has not activated.
/// </summary>
public partial class DeviceLock : UserControlBase<DeviceLockViewModel>
{
    public DeviceLock()
    {
        InitializeComponent();
        DataContext = new DeviceLockViewModel();
    }
}
