using Avalonia.Controls;
using Avalonia.Interactivity;
using WmsCherry.BaseControl;
using WmsCircle.DataPack.Receive;
using WmsStationUI.ViewModels.OrderUnAssign;
using WmsStationUI.Views.Common.UserControls;

namespace WmsStationUI.Pages.OrderUnAssign;

/// <summary>
/// Unassigned receive orders page by page; a click in the request number column opens the order's lines in
/// its own tab.
/// </summary>
public partial class ReceiveUnAssignList : UserControlBase<ReceiveUnAssignListViewModel>
{
    public ReceiveUnAssignList()
    {
        InitializeComponent();
    }

    private void ReceiveGrid_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // The view model opens a tab only for the request number column.
        if (sender is DataGrid { SelectedItem: VReceive item, CurrentColumn: not null } grid &&
            DataContext is ReceiveUnAssignListViewModel viewModel)
        {
            viewModel.SelectItemCommand(item, grid.CurrentColumn.Header?.ToString());
        }
    }

    private void Pager_OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender is Button button && DataContext is ReceiveUnAssignListViewModel viewModel)
        {
            viewModel.ReceiveLoadPageCommand.Execute(
                AdvancedPagination.PageOf(button.Tag, viewModel.ReceivePageIndex, viewModel.ReceivePageTotalCount));
        }
    }
}
