using CommunityToolkit.Mvvm.ComponentModel;
using WmsCircle.Config;
using WmsCircle.DataPack.Receive;
using WmsServer.Core;
using WmsStationUI.Pages.Operation;

namespace WmsStationUI.ViewModels.Operation;

/// <summary>
/// One station group's receive screen. It is kept across navigations; each new page calls
/// Register when it loads.
/// </summary>
public partial class ReceiveOperationViewModel : ViewModelBase
{
    [ObservableProperty] private int _selectedIndex;

    private bool _registered;

    public ReceiveOperationViewModel() : this(SystemConfig.GroupId)
    {
    }

    public ReceiveOperationViewModel(int stationGroupId)
    {
        StationGroupId = stationGroupId;
    }

    public int StationGroupId { get; }

    /// <summary>
    /// Takes the page, starts its two child view models on this station group and stops them when
    /// the page unloads. Server handlers of this view model are registered only once.
    /// </summary>
    public void Register(ReceiveOperation view)
    {
        Control = view;
        if (!_registered)
        {
            _registered = true;
            NApp.Register<OperationReceiveInfoResultMessage>(this, OperationReceiveInfoResultMessage_Handler);
        }
        var statusViewModel = view.ReceiveOperationStationStatus.DataContext as ReceiveStationStatusViewModel;
        var palletViewModel = view.ReceivePalletOperation.DataContext as ReceivePalletOperationViewModel;
        statusViewModel?.Open(StationGroupId);
        palletViewModel?.Open(StationGroupId);
        view.Unloaded += (_, _) =>
        {
            statusViewModel?.Close();
            palletViewModel?.Close();
        };
    }

    /// <summary>
    /// A receive line of this station group shows the operation tab; no line left shows the status
    /// tab.
    /// </summary>
    private void OperationReceiveInfoResultMessage_Handler(object sender, OperationReceiveInfoResultMessage e)
    {
        var info = e.GetData();
        if (info == null || info.StationGroupId != StationGroupId.ToString())
        {
            return;
        }
        SelectedIndex = info.ItemAssignId != 0 ? 1 : 0;
    }
}
