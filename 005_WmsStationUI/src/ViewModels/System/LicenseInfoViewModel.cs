using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WmsCherry.BaseModel;
using WmsStationUI.Pages.System;

namespace WmsStationUI.ViewModels.System;

public partial class LicenseInfoViewModel : BaseViewModel<LicenseInfo>
{
    /// <summary>
    /// Shown on the licence page; nothing in this class sets it.
    /// </summary>
    [ObservableProperty] private string _currentServerDeviceId;
    public ICommand CopyServerDeviceIdToClipboardCommand { get; }
    public ICommand RequestWmsDevicePermissionCommand { get; }

    public LicenseInfoViewModel()
    {
        // Both commands are bound here, but their handlers currently do nothing.
        CopyServerDeviceIdToClipboardCommand = new RelayCommand<string>(CopyServerDeviceIdToClipboardCommand_Handler);
        RequestWmsDevicePermissionCommand = new RelayCommand(RequestWmsDevicePermissionCommand_Handler);
    }

    private void RequestWmsDevicePermissionCommand_Handler()
    {
    }

    private void CopyServerDeviceIdToClipboardCommand_Handler(string obj)
    {
    }

    public override void OnLoaded()
    {
        base.OnLoaded();
    }
}
