using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using WmsCherry.BaseControl;
using WmsCircle.DataPack.Delivery;
using WmsStationUI.Controls;
using WmsStationUI.ViewModels.Order;

namespace WmsStationUI.Pages.Order;

public partial class DeliveryList : UserControlBase<DeliveryListViewModel>
{
    public DeliveryList()
    {
        InitializeComponent();
        // Both lists (live, and archive inside its template) report their selection here.
        AddHandler(SelectingItemsControl.SelectionChangedEvent, ListBox_OnSelectionChanged);
        AddHandler(Button.ClickEvent, Card_OnClick);
    }

    /// <summary>
    /// A card's expander header takes the pointer before its list item does, so a click on the
    /// header chooses the card.
    /// </summary>
    private void Card_OnClick(object? sender, RoutedEventArgs e)
    {
        if (e.Source is not Control { DataContext: VDelivery item } source) return;
        var listBox = source.FindAncestorOfType<ListBox>();
        if (listBox != null)
            listBox.SelectedItem = item;
    }

    private DeliveryListViewModel? ViewModel => DataContext as DeliveryListViewModel;

    /// <summary>
    /// A chosen order card shows its lines in the details pane; other selections (combo boxes, the
    /// line grid) are not orders and are skipped.
    /// </summary>
    private void ListBox_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (e.Source is not ListBox || e.AddedItems.Count == 0 || e.AddedItems[0] is not VDelivery item) return;
        ViewModel?.DeliverySelectionChangedCommand.Execute(item);
    }

    /// <summary>
    /// Handles both pagers by the button text (首页 first, 上一页 previous, 下一页 next, 尾页 last); the
    /// archive mode decides which list pages.
    /// </summary>
    private async void Pager_OnClick(object? sender, RoutedEventArgs e)
    {
        var vm = ViewModel;
        if (vm == null || sender is not Button { Content: string text }) return;
        if (vm.IsArchive == true)
        {
            switch (text)
            {
                case "首页":
                    await vm.ArchiveDeliveryPageFirstCommand.ExecuteAsync(null);
                    break;
                case "上一页":
                    await vm.ArchiveDeliveryLoadPageCommand.ExecuteAsync("ArchivePrevious");
                    break;
                case "下一页":
                    await vm.ArchiveDeliveryLoadPageCommand.ExecuteAsync("ArchiveNext");
                    break;
                case "尾页":
                    await vm.ArchiveDeliveryPageLastCommand.ExecuteAsync(null);
                    break;
            }
            return;
        }
        switch (text)
        {
            case "首页":
                await vm.DeliveryPageFirstCommand.ExecuteAsync(null);
                break;
            case "上一页":
                if (vm.DeliveryPageIndex > 1)
                {
                    vm.DeliveryPageIndex -= 1;
                    await vm.DeliveryLoadPageCommand.ExecuteAsync(WindowHelper.BUTTON_EVENT_TYPE_FN_ENTER);
                }
                break;
            case "下一页":
                if (vm.DeliveryPageIndex < vm.DeliveryPageTotalCount)
                {
                    vm.DeliveryPageIndex += 1;
                    await vm.DeliveryLoadPageCommand.ExecuteAsync(WindowHelper.BUTTON_EVENT_TYPE_FN_ENTER);
                }
                break;
            case "尾页":
                await vm.DeliveryPageLastCommand.ExecuteAsync(null);
                break;
        }
    }

    /// <summary>
    /// A double tap on the list pane opens the number search (live) or the archive filters; on the
    /// archive list itself it opens the large archive list.
    /// </summary>
    private void TransitioningContentControl_OnDoubleTapped(object? sender, TappedEventArgs e)
    {
        var vm = ViewModel;
        if (vm == null) return;
        if (vm.IsArchive != true)
        {
            SearchPopup.IsOpen = true;
            return;
        }
        if (e.Source is Visual source && source.GetSelfAndVisualAncestors().Contains(ArchiveListBox))
        {
            ArchiveListPopup.IsOpen = true;
            return;
        }
        ArchiveFilterPopup.IsOpen = true;
    }
}
