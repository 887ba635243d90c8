using Avalonia.Controls;
using WmsStationUI.ViewModels.Order;

namespace WmsStationUI.Pages.Order;

/// <summary>
/// The lines of one order: a request number box with search, and a grid of the lines. It has its
/// own view model, so each tab shows its own order.
/// </summary>
public partial class ReceiveTabItemDetails : UserControl
{
    private readonly ReceiveTabItemDetailsViewModel _viewModel = new();

    public ReceiveTabItemDetails()
    {
        InitializeComponent();
        DataContext = _viewModel;
        // Replies are taken while the control is in a page or an open tab.
        AttachedToLogicalTree += (_, _) => _viewModel.OnLoaded();
        DetachedFromLogicalTree += (_, _) => _viewModel.OnUnLoaded();
    }

    /// <summary>
    /// Shows the lines of the order with this request number.
    /// </summary>
    public void UpdateParameter(string requestNo)
    {
        _viewModel.RequestNo = requestNo;
        _viewModel.SearchCommand.Execute(null);
    }
}
