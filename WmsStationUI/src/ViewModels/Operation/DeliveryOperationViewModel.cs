using CommunityToolkit.Mvvm.ComponentModel;
using WmsCircle.Config;
using WmsCircle.DataPack.Operation;
using WmsServer.Core;
using WmsStationUI.Pages.Operation;

namespace WmsStationUI.ViewModels.Operation;

/// <summary>
/// One station group's delivery screen. It is kept across navigations; each new page calls
/// Register when it loads.
/// </summary>
public partial class DeliveryOperationViewModel : ViewModelBase
{
    [ObservableProperty] private int _selectedTabIndex;

    private bool _registered;

    public DeliveryOperationViewModel() : this(SystemConfig.GroupId)
    {
    }

    public DeliveryOperationViewModel(int stationGroupId)
    {
        StationGroupId = stationGroupId;
    }

    public int StationGroupId { get; }

    /// <summary>
    /// Takes the page, starts its two child view models on this station group and stops them when
    /// the page unloads. Server handlers of this view model are registered only once.
    /// </summary>
    public void Register(DeliveryOperation view)
    {
        Control = view;
        if (!_registered)
        {
            _registered = true;
            NApp.Register<OperationDeliveryInfoResultMessage>(this, OperationDeliveryInfoResultMessage_Handler);
        }
        var statusViewModel = view.DeliveryOperationStationStatus.DataContext as DeliveryStationStatusViewModel;
        var palletViewModel = view.DeliveryPalletOperation.DataContext as PickPalletOperationViewModel;
        statusViewModel?.Open(StationGroupId);
        palletViewModel?.Open(StationGroupId);
        view.Unloaded += (_, _) =>
        {
            statusViewModel?.Close();
            palletViewModel?.Close();
        };
    }

    /// <summary>
    /// A pick of this station group shows the operation tab; no pick left shows the status tab.
    /// </summary>
    private void OperationDeliveryInfoResultMessage_Handler(object sender, OperationDeliveryInfoResultMessage e)
    {
        var info = e.GetData();
        if (info?.StationGroupOperationStatus == null || info.StationGroupOperationStatus.StationGroupId != StationGroupId)
        {
            return;
        }
        SelectedTabIndex = info.DeliveryItemAssignPicking != null || info.DeliveryPrints?.Count > 0 ? 1 : 0;
    }
}
