using CommunityToolkit.Mvvm.ComponentModel;
using WmsCircle.Config;
using WmsStationUI.Pages.Operation;

namespace WmsStationUI.ViewModels.Operation;

/// <summary>
/// One station group's receive screen. It is kept across navigations; each new page calls
/// Register when it loads.
/// </summary>
public partial class ReceiveOperationViewModel : ViewModelBase
{
    [ObservableProperty] private int _selectedIndex;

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
    /// the page unloads.
    /// </summary>
    public void Register(ReceiveOperation view)
    {
        Control = view;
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
}
