using WmsCherry.BaseControl;
using WmsStationUI.ViewModels.Transport;

namespace WmsStationUI.Pages.Transport;

/// <summary>
/// Pods, target stations and bots of the transport mode; the view model from the menu fills the
/// panels.
/// </summary>
public partial class TransportModeOperation : UserControlBase<TransportModeOperationViewModel>
{
    public TransportModeOperation()
    {
        InitializeComponent();
    }
}
