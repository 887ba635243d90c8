/*
 * Backs a search drawer that collects delivery filters (station group, delivery type, order state,
 * date range and text fields) and turns them into a DeliveryPageRequest. The constructor fills the
 * pick lists, either from cached delivery types or by asking for them and waiting for a
 * DeliveryTypesMessage. On search, the request is sent together with the host id, so the page that
 * opened the drawer can tell which search is meant, and then the drawer asks to close through
 * RequestClose.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Irihi.Avalonia.Shared.Contracts;
using WmsCircle.DataPack.Delivery;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsServer.Core;
using WmsServer.Utils;
using WmsLocalization.Assets;
using WmsCircle;
using WmsCircle.Config;
using WmsCircle.DataPack;
using WmsCircle.Entity;

namespace WmsStationUI.Pages.Order.Drawer;

public partial class DeliveryListDrawerViewModel : ObservableObject, IDialogContext
{
    [ObservableProperty]private string _deliverySearchDrawerTitle;
    [ObservableProperty]private ObservableCollection<StationGroup> _stationGroupList;

    [ObservableProperty]private StationGroup _stationGroupListSelectItem;

    [ObservableProperty] private ObservableCollection<DeliveryType> _deliveryTypeList;
    [ObservableProperty] private DeliveryType _deliveryTypeListSelectItem;

    [ObservableProperty] private ObservableCollection<string> _orderStateList;
    [ObservableProperty] private string _orderStateListSelectItem;
    
    [ObservableProperty] private DateTime? _startDate;
    [ObservableProperty] private DateTime? _endDate;

    [ObservableProperty] private string _orderNumber;
    [ObservableProperty] private string _productCode;
    [ObservableProperty] private string _requestNo;
    [ObservableProperty] private string _accountNumber;

    [ObservableProperty] private bool? _isStationGroupVisible;
    
    /// <summary>
    /// Decides the drawer title and goes out with each search. The value "DeliveryListHost" gives
    /// the plain title, and any other value gives the archive title.
    /// </summary>
    private string _hostId;

    public ICommand SearchCommand { get; }
    public ICommand CancelCommand { get; }
    
    public event EventHandler<object?> RequestClose;

    /// <summary>
    /// Fields are assigned directly rather than through the generated properties, so no change
    /// notifications fire while the object is being built.
    /// </summary>
    public DeliveryListDrawerViewModel(string hostId)
    {
        _deliveryTypeList = new ObservableCollection<DeliveryType>();

        // The first state in the list becomes the default. Because the list comes from the enum in
        // order of value, that is the state with the lowest value.
        _orderStateList = new ObservableCollection<string>(GetAllState());
        _orderStateListSelectItem = _orderStateList[0];

        _stationGroupList = new ObservableCollection<StationGroup>();
        // The handler is registered before the delivery types are requested further down, so the
        // reply to that request can be caught.
        NApp.Register<DeliveryTypesMessage>(this, DeliveryTypeResult_Handler);
        // The default range covers five calendar days, from four days ago through today.
        _startDate = DateTime.Today.AddDays(-4);
        _endDate = DateTime.Today;

        _hostId = hostId;
        if (_hostId.Equals("DeliveryListHost"))
        {
            _deliverySearchDrawerTitle = "Delivery Search";
        }
        else
        {
            _deliverySearchDrawerTitle ="Archive Delivery Search";
        }
        
        SearchCommand = new RelayCommand(SearchCommand_Handler);
        CancelCommand = new RelayCommand(CancelCommand_handler);

        CheckRole();

        if (UApp.DeliveryTypes == null)
        {
            NApp.SendMessage(MessageType.DELIVERY_GET_TYPE);
        }
        else
        {
            UpdateDeliveryTypes();
        }
    }

    private void CancelCommand_handler()
    {
        Close();
    }


    private void SearchCommand_Handler()
    {
        if (GetDeliveryPageRequest() == null)
        {
            return;
        }

        // A null request means a date was missing and a warning has already been shown. Otherwise
        // a fresh request is built here and the drawer closes only after it has been sent.
        MApp.Send<DeliveryPageSearch>(new DeliveryPageSearch(GetDeliveryPageRequest(), _hostId)) ;
        Close();

    }

    private DeliveryPageRequest GetDeliveryPageRequest()
    {
        if (!StartDate.HasValue || !EndDate.HasValue)
        {
            ToastUtils.ShowWarning(ResLanguage.Info_is_not_null);
            return null;
        }

        // The picked dates are sent as they are shown: from the start of the first day to the end
        // of the last day.
        string startTime= StartDate.Value.ToString("yyyy-MM-dd 00:00:00");
        
        
        string endTime= EndDate.Value.ToString("yyyy-MM-dd 23:59:59");


        DeliveryPageRequest searchReq = new DeliveryPageRequest();

        // With no station group selected, the search falls back to the configured group id.
        if (StationGroupListSelectItem == null)
        {
            searchReq.StationGroupId = SystemConfig.GroupId;
        }
        else
        {
            searchReq.StationGroupId = StationGroupListSelectItem.StationGroupID;
        }

        // The list holds enum names, so any listed state parses. If the parse fails, OrderStatusId
        // is left at its default value.
        if (Enum.TryParse<TaskV2Status>(OrderStateListSelectItem, out var taskV2Status))
        {
            searchReq.OrderStatusId = (int)taskV2Status;
        }

        searchReq.StartTime = startTime;
        searchReq.EndTime = endTime;

        if (DeliveryTypeListSelectItem != null)
        {
            searchReq.DeliveryTypeID = DeliveryTypeListSelectItem.DeliveryTypeID;
        }

        searchReq.AccountNumber = AccountNumber;
        searchReq.OrderNumber = OrderNumber;
        searchReq.RequestNo = RequestNo;
        searchReq.ProductCode = ProductCode;
        // Every search starts on the first page. The page size comes from configuration.
        searchReq.CurrentPage = 1;
        searchReq.EveryPageCount = WmsConfig.GetDeliveryListPage();
        
        return searchReq;
    }

    private void CheckRole()
    {
        // When there are no delivery station groups, the selector is hidden and emptied. Otherwise
        // it is shown with the groups, and the first one is preselected.
        var stationGroupList = UApp.GetStationGroups(OrderType.DELIVERY);
        if (stationGroupList == null || stationGroupList.Count == 0)
        {
            _isStationGroupVisible = false;
            _stationGroupList.Clear();
            return;
        }
        _isStationGroupVisible = true;
        _stationGroupList.Clear();

        stationGroupList.ForEach(p=>  _stationGroupList.Add(p));
        
        _stationGroupListSelectItem = _stationGroupList[0];
    }


    public void Close()
    {
        RequestClose?.Invoke(this, null);
    }

    private void UpdateDeliveryTypes()
    {
        DeliveryTypeList.Clear();
        UApp.DeliveryTypes.ForEach(a=> DeliveryTypeList.Add(a));
        // With no delivery types nothing is preselected.
        if (DeliveryTypeList.Count > 0)
            DeliveryTypeListSelectItem = DeliveryTypeList[0];
    }
    
    private void DeliveryTypeResult_Handler(object sender, DeliveryTypesMessage e)
    {
        // A cached list is kept as it is, so the message's data is used only when nothing has been
        // cached yet.
        UApp.DeliveryTypes ??= e.GetData();
        
        UpdateDeliveryTypes();
    }
    
    /// <summary>
    /// Builds the state names in the order Enum.GetValues returns them, which is sorted by value.
    /// </summary>
    private List<string> GetAllState()
    {
        List<string> states = new List<string>();
        foreach (TaskV2Status value in Enum.GetValues(typeof(TaskV2Status)))
        {
            states.Add(value.ToString());
        }
        return states;
    }
}
