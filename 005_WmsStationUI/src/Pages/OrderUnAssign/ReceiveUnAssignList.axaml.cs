using Avalonia.Controls;
using Avalonia.Interactivity;
using WmsCherry.BaseControl;
using WmsCircle.DataPack.Receive;
using WmsStationUI.ViewModels.OrderUnAssign;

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
        if (sender is not Button button || DataContext is not ReceiveUnAssignListViewModel viewModel)
        {
            return;
        }

        // Pages run from 1 to the last page of the last reply.
        int last = Math.Max(1, viewModel.ReceivePageTotalCount ?? 1);
        int page = button.Tag switch
        {
            "First" => 1,
            "Previous" => Math.Max(1, viewModel.ReceivePageIndex - 1),
            "Next" => Math.Min(last, viewModel.ReceivePageIndex + 1),
            _ => last
        };
        viewModel.ReceiveLoadPageCommand.Execute(page);
    }
}
