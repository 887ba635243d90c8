using Avalonia.Controls;
using Avalonia.Interactivity;
using WmsCherry.BaseControl;
using WmsCircle.DataPack.Delivery;
using WmsStationUI.ViewModels.OrderUnAssign;
using WmsStationUI.Views.Common.UserControls;

namespace WmsStationUI.Pages.OrderUnAssign;

/// <summary>
/// Unassigned delivery orders page by page; a click in the request number column opens the order's lines in
/// its own tab.
/// </summary>
public partial class DeliveryUnAssignList : UserControlBase<DeliveryUnAssignListViewModel>
{
    public DeliveryUnAssignList()
    {
        InitializeComponent();
    }

    private void DeliveryGrid_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // The view model opens a tab only for the request number column.
        if (sender is DataGrid { SelectedItem: VDelivery item, CurrentColumn: not null } grid &&
            DataContext is DeliveryUnAssignListViewModel viewModel)
        {
            viewModel.SelectItemCommand(item, grid.CurrentColumn.Header?.ToString());
        }
    }

    private void Pager_OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender is Button button && DataContext is DeliveryUnAssignListViewModel viewModel)
        {
            viewModel.DeliveryLoadPageCommand.Execute(
                AdvancedPagination.PageOf(button.Tag, viewModel.DeliveryPageIndex, viewModel.DeliveryPageTotalCount));
        }
    }
}
