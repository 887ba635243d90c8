/*
 * Backs the licence page: each load shows this device's id, one command copies a given string to
 * the clipboard, and the other sends the licence request to the server.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WmsCherry.BaseModel;
using WmsCircle.DataPack;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.Pages.System;

namespace WmsStationUI.ViewModels.System;

public partial class LicenseInfoViewModel : BaseViewModel<LicenseInfo>
{
    /// <summary>
    /// This device's id, shown on the licence page.
    /// </summary>
    [ObservableProperty] private string _currentServerDeviceId;
    public ICommand CopyServerDeviceIdToClipboardCommand { get; }
    public ICommand RequestWmsDevicePermissionCommand { get; }

    public LicenseInfoViewModel()
    {
        CopyServerDeviceIdToClipboardCommand = new RelayCommand<string>(CopyServerDeviceIdToClipboardCommand_Handler);
        RequestWmsDevicePermissionCommand = new RelayCommand(RequestWmsDevicePermissionCommand_Handler);
    }

    /// <summary>
    /// Asks the server for the licence again, as the activation page does.
    /// </summary>
    private void RequestWmsDevicePermissionCommand_Handler()
    {
        // Sends only the message type with no payload, and this class registers no handler for any
        // reply.
        NApp.SendMessage(MessageType.SERVER_SYSTEM_LICENSE);
    }

    private void CopyServerDeviceIdToClipboardCommand_Handler(string obj)
    {
        // Copies the string passed as the command parameter, not the stored CurrentServerDeviceId.
        CopyToClipboard(obj);
    }

    public override void OnLoaded()
    {
        base.OnLoaded();
        // Read on every load rather than once in the constructor.
        CurrentServerDeviceId = SystemUtils.GetDeviceId();
    }
}
