/*
 * Shows a paged grid of unassigned deliveries and opens per-request detail tabs beside it.
 * Searches from the toolbar fields, or from a drawer that posts a DeliveryPageSearch message, each
 * send a DeliveryPageRequest through NApp and keep it in _lastRequest. When the reply arrives,
 * DeliveryPageResult_Handler replaces the grid with that page. The tab control used by
 * SelectItemCommand is looked up in OnLoaded, so OnLoaded must run before any cell click.
 */
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using WmsCircle.Config;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsServer.Core;
using System.Windows.Input;
using Ursa.Controls;
using Ursa.Common;
using Ursa.Controls.Options;
using WmsLocalization.Assets;
using WmsStationUI.Pages.OrderUnAssign;
using WmsStationUI.Pages.OrderUnAssign.Drawer;
using WmsCircle.Messaging;

namespace WmsStationUI.ViewModels.OrderUnAssign;

public partial class DeliveryUnAssignListViewModel : ViewModelBase
{
    /// <summary>
    /// SearchCommand starts at page 1 through the parameterless overload. The divider shows
    /// ResLanguage.None until the first reply arrives.
    /// </summary>
    public DeliveryUnAssignListViewModel()
    {
        this.GridData = new ObservableCollection<VDelivery>();

        this.SearchCommand = new RelayCommand(this.SearchCommandTask);

        this.MoreCommand = new AsyncRelayCommand(this.MoreCommandTask);

        this.DeliveryLoadPageCommand = new RelayCommand<int?>(this.DeliveryLoadPage);

        this._deliveryDividerContent = ResLanguage.None;
    }

    [ObservableProperty] private ObservableCollection<VDelivery> _gridData;

    [ObservableProperty] private string _accountNumber;

    [ObservableProperty] private string _productCode;

    [ObservableProperty] private string _requestNo;
    
    /// <summary>
    /// Set to true whenever a request is sent, and back to false only by the reply handler.
    /// </summary>
    [ObservableProperty] private bool? _isLoadingOrder;

    /// <summary>
    /// Set to 70% of the control's height, truncated by the int cast; for example, 800.9 becomes
    /// 560.
    /// </summary>
    [ObservableProperty] private int? _dataGridHeight;
    
    /// <summary>
    /// Holds the reply's page count (TotalPage), not its item count.
    /// </summary>
    [ObservableProperty] private int? _deliveryPageTotalCount;

    [ObservableProperty] private string _deliveryDividerContent;

    [ObservableProperty] private int _deliveryPageIndex;

    // The last request sent, so paging keeps the filters of the search (toolbar or drawer) it pages.
    private DeliveryPageRequest? _lastRequest;

    public ICommand SearchCommand { get; }
    
    public ICommand MoreCommand { get; }

    public ICommand DeliveryLoadPageCommand { get; }

    /// <summary>
    /// Opens a right-side drawer with its own view model. The key passed to it must equal the
    /// HostId checked in DeliveryPageSearchHandler, or drawer searches are ignored here.
    /// </summary>
    private async Task MoreCommandTask()
    {
        var drawerOptions = new DrawerOptions()
        {
            Position = Position.Right,
            Buttons = DialogButton.None,
            CanLightDismiss = false,
            IsCloseButtonVisible = true,
            Title = ResLanguage.Search,
            CanResize = false,
        };

        var key = "DeliveryUnAssignListHost";

        await Drawer.ShowCustomModal<DeliveryUnAssignListDrawer, DeliveryUnAssignListDrawerViewModel, object>(
            new DeliveryUnAssignListDrawerViewModel(key), key, drawerOptions);
    }

    /// <summary>
    /// A null page is treated as page 1. With no earlier request, this runs a toolbar search.
    /// Otherwise it changes CurrentPage on the stored request and resends it, so a drawer search
    /// paged to page 3 keeps the drawer's filters.
    /// </summary>
    private void DeliveryLoadPage(int? pageIndex)
    {
        if (!pageIndex.HasValue)
        {
            pageIndex = 1;
        }

        if (_lastRequest == null)
        {
            SearchCommandTask(pageIndex.Value);
            return;
        }

        _lastRequest.CurrentPage = pageIndex.Value;
        NApp.SendMessage(MessageType.DELIVERY_GET_DELIVERY_LIST_REQUEST, _lastRequest);
        IsLoadingOrder = true;
    }

    /// <summary>
    /// Replies to DELIVERY_GET_DELIVERY_LIST_REQUEST arrive here. The grid is replaced, not appended, so only
    /// the current page is shown.
    /// </summary>
    private void DeliveryPageResult_Handler(object sender, DeliveryPageResultMessage e)
    {
        var deliveryPageResult = e.GetData();

        // The grid is cleared before the reply's items are added.
        this.GridData.Clear();

        deliveryPageResult.Items.ForEach(a => { GridData.Add(a); });

        IsLoadingOrder = false;
        DeliveryPageTotalCount = deliveryPageResult.TotalPage;
        DeliveryPageIndex = deliveryPageResult.CurrentPage;
        // The divider text is built from the total item count and the current page of the reply.
        DeliveryDividerContent = string.Format(ResLanguage.PaginationDividerContest, deliveryPageResult.Total, deliveryPageResult.CurrentPage);
    }
    
    private TabControl _tabControl;
    [ObservableProperty] private int _selectedTabIndex;
    private DeliveryUnAssignTabItemDetails _itemDetails;
    
    /// <summary>
    /// Reacts only to clicks in the request-number column. Index 0 holds the list tab, so an
    /// openTabIndex of 0 here means no tab for this request was found.
    /// </summary>
    public void SelectItemCommand(VDelivery item, string columnName)
    {
        if (columnName != ResLanguage.RequestNo)
            return;
        
        var openTabIndex = 0;
        for (var i = 0; i < _tabControl.Items.Count; i++)
        {
            var tabItem = _tabControl.Items[i] as TabItem;
            if (tabItem.Header is StackPanel stackPanel && stackPanel.Name == item.RequestNo)
            {
                openTabIndex = i;
                break;
            }
        }

        // An existing tab is selected and its details control is refreshed instead of a second tab
        // being added.
        if (openTabIndex > 0)
        {
            SelectedTabIndex = openTabIndex;
            if (((TabItem)_tabControl.Items[openTabIndex]).Content is DeliveryUnAssignTabItemDetails existDetails)
                _itemDetails = existDetails;
            _itemDetails.UpdateParameter(item.RequestNo);
            return;
        }
        
        _itemDetails = new DeliveryUnAssignTabItemDetails(); 
        var detailsTab = new TabItem()
        {
            Content = _itemDetails
        };
        
        // The panel's Name carries the request number; the loop above matches tabs by this value.
        var panel = new StackPanel()
        {
            Name = item.RequestNo,
            Height = 12,
            Orientation = Orientation.Horizontal
        };
        var text = new TextBlock
        {
            Text = item.RequestNo,
            Margin = new Thickness(0),
            VerticalAlignment = VerticalAlignment.Center,
        };
        panel.Children.Add(text);

        var closeButton = new Button
        {
            Content = "X",
            Width = 35,
            Height = 10,
            FontSize = 8,
            Background = Brushes.Transparent,
            BorderBrush = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            HorizontalAlignment = HorizontalAlignment.Right,
        };
        
        // The button removes its own tab through the tab's current parent.
        closeButton.Click += (sender, e) =>
        {
            ((TabControl)detailsTab.Parent).Items.Remove(detailsTab);
        };
        
        panel.Children.Add(closeButton);
        
        detailsTab.Header = panel;
        _tabControl.Items.Add(detailsTab);
        
        // The new tab was appended, so the last index selects it.
        SelectedTabIndex = _tabControl.Items.Count - 1;
        
        _itemDetails.UpdateParameter(item.RequestNo);
    }

    private void SearchCommandTask(int page)
    {
        // A fresh request is built from the bound filter fields on each call. StationGroupId,
        // OrderStatusId and DeliveryTypeID are fixed here, and the page size comes from
        // configuration.
        DeliveryPageRequest request = new DeliveryPageRequest();
        request.StationGroupId = -1;
        request.OrderStatusId = 0;
        request.AccountNumber = AccountNumber;
        request.RequestNo = RequestNo;
        request.ProductCode = ProductCode;
        request.DeliveryTypeID = 1; // 未分配需求
        request.EveryPageCount = WmsConfig.GetDeliveryListPage();
        request.CurrentPage = page;

        // The request is stored before it is sent so that DeliveryLoadPage can reuse its filters.
        _lastRequest = request;
        NApp.SendMessage(MessageType.DELIVERY_GET_DELIVERY_LIST_REQUEST, request);
        
        IsLoadingOrder = true;
    }

    private void SearchCommandTask()
    {
        SearchCommandTask(1);
    }

    public override void OnLoaded()
    {
        // These handlers are registered on every load; OnUnLoaded removes them.
        NApp.Register<DeliveryPageResultMessage>(this, DeliveryPageResult_Handler);
        
        MApp.Register<DeliveryListSelectIndex>(this, NavTabItemTask);
        
        MApp.RegisterUI<DeliveryPageSearch>(this, DeliveryPageSearchHandler);
        
        DataGridHeight = (int)(this.Control.Bounds.Height * 0.7);
        
        // SelectItemCommand depends on this lookup. Each visit builds a new page whose only tab is
        // the list.
        SelectedTabIndex = 0;
        _tabControl = FindControl<TabControl>("DeliveryTabControl");

        CheckRole();
    }

    public override void OnUnLoaded()
    {
        // The view model outlives its page; the next visit registers again in OnLoaded.
        NApp.UnRegister(this);
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    /// <summary>
    /// Handles only messages carrying this list's host key. The drawer's request replaces
    /// _lastRequest so that later paging keeps the drawer's filters.
    /// </summary>
    private void DeliveryPageSearchHandler(ObservableObject recipient, DeliveryPageSearch message)
    {
        if (message.HostId.Equals("DeliveryUnAssignListHost"))
        {
            _lastRequest = message.RequestPage;
            NApp.SendMessage(MessageType.DELIVERY_GET_DELIVERY_LIST_REQUEST, message.RequestPage);

            IsLoadingOrder = true;
        }
    }
    
    private void CheckRole()
    {
    }

    /// <summary>
    /// Lets other code switch the visible tab by index through a message.
    /// </summary>
    private void NavTabItemTask(ObservableObject recipient, DeliveryListSelectIndex message)
    {
        SelectedTabIndex = message.SelectIndex;
    }

    public override void SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Recomputes the grid height with the same 70% rule as OnLoaded.
        DataGridHeight = (int)(this.Control.Bounds.Height * 0.7);
    }
}
