/*
 * A search drawer that collects delivery filters (a date range, a delivery type, and order,
 * product, request and account numbers) and sends them with the host id as a first-page
 * DeliveryPageSearch through MApp, then raises RequestClose so the view closes. Cancel closes the
 * drawer without sending anything. The delivery types come from the shared UApp.DeliveryTypes
 * cache. When that cache is empty at construction, a DELIVERY_GET_TYPE message is sent, and the
 * list is filled when the DeliveryTypesMessage reply reaches the handler registered just before.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Irihi.Avalonia.Shared.Contracts;
using WmsCircle;
using WmsCircle.Config;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Core;
using WmsServer.Utils;

namespace WmsStationUI.Pages.OrderUnAssign.Drawer;

public partial class DeliveryUnAssignListDrawerViewModel : ObservableObject, IDialogContext
{
    [ObservableProperty] private string? _deliverySearchDrawerTitle;

    [ObservableProperty] private ObservableCollection<DeliveryType> _deliveryTypeList;

    [ObservableProperty] private DeliveryType? _deliveryTypeListSelectItem;

    private string _hostId;

    [ObservableProperty] private DateTime? _startDate;

    [ObservableProperty] private DateTime? _endDate;

    [ObservableProperty] private string? _orderNumber;

    [ObservableProperty] private string? _productCode;

    [ObservableProperty] private string? _requestNo;

    [ObservableProperty] private string? _accountNumber;

    [ObservableProperty] private bool? _isStationGroupVisible;

    public ICommand SearchCommand { get; }

    public ICommand CancelCommand { get; }

    public DeliveryUnAssignListDrawerViewModel(string hostId)
    {
        _hostId = hostId;
        DeliveryTypeList = new ObservableCollection<DeliveryType>();
        // The handler is registered before the type request below is sent, so the reply has
        // somewhere to go.
        NApp.Register<DeliveryTypesMessage>(this, DeliveryTypeResult_Handler);

        // The default range covers five calendar days ending today. For example, on the 10th it
        // runs from the 6th to the 10th.
        StartDate = DateTime.Today.AddDays(-4);
        EndDate = DateTime.Today;
        DeliverySearchDrawerTitle = "Delivery Search";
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
        // The first call only validates: it shows the warning and stops when either date is
        // missing. The second call builds the request that is actually sent.
        if (GetDeliveryPageRequest() == null)
        {
            return;
        }

        MApp.Send(new DeliveryPageSearch(GetDeliveryPageRequest()!, _hostId));
        Close();
    }


    private DeliveryPageRequest? GetDeliveryPageRequest()
    {
        if (StartDate == null || EndDate == null)
        {
            ToastUtils.ShowWarning(ResLanguage.Info_is_not_null);
            return null;
        }

        // The picked local dates are sent as whole days: from the start day's midnight to the end
        // of the end day, so the end day's orders are included.
        var startTime = StartDate.Value;
        var startDateStr = startTime.ToString("yyyy-MM-dd 00:00:00");

        var endTime = EndDate.Value;
        var endDateStr = endTime.ToString("yyyy-MM-dd 23:59:59");
        var deliveryPageRequest = new DeliveryPageRequest();
        // These two values are fixed for every search made from this drawer, whatever the user
        // picks.
        deliveryPageRequest.StationGroupId = -1;
        deliveryPageRequest.OrderStatusId = 0;
        deliveryPageRequest.StartTime = startDateStr;
        deliveryPageRequest.EndTime = endDateStr;
        // With no type selected, DeliveryTypeID keeps the default that DeliveryPageRequest gives
        // it.
        if (DeliveryTypeListSelectItem != null)
        {
            deliveryPageRequest.DeliveryTypeID = DeliveryTypeListSelectItem.DeliveryTypeID;
        }


        deliveryPageRequest.AccountNumber = AccountNumber;
        deliveryPageRequest.OrderNumber = OrderNumber;
        deliveryPageRequest.RequestNo = RequestNo;
        deliveryPageRequest.ProductCode = ProductCode;
        // A new search always starts at page one, with the page size read from configuration.
        deliveryPageRequest.CurrentPage = 1;
        deliveryPageRequest.EveryPageCount = WmsConfig.GetDeliveryListPage();
        return deliveryPageRequest;
    }

    private void CheckRole()
    {
    }


    // 当需要请求关闭此ViewModel的视图时触发
    public void Close()
    {
        RequestClose?.Invoke(this, null);
    }

    // 定义一个事件用于通知关闭请求
    public event EventHandler<object> RequestClose;


    private void UpdateDeliveryTypes()
    {
        DeliveryTypeList.Clear();
        UApp.DeliveryTypes!.ForEach(a => { DeliveryTypeList.Add(a); });
        // The first type is preselected, so a search filters by a type unless the user changes it.
        // The selection is null when no types exist.
        DeliveryTypeListSelectItem = DeliveryTypeList.Count > 0 ? DeliveryTypeList[0] : null;
    }


    private void DeliveryTypeResult_Handler(object sender, DeliveryTypesMessage e)
    {
        // The message data is stored only when the cache is empty. An already filled cache is
        // kept, and the list is rebuilt from it.
        if (UApp.DeliveryTypes == null)
        {
            UApp.DeliveryTypes = e.GetData();
        }

        UpdateDeliveryTypes();
    }


    /// <summary>
    /// Returns one string per TaskV2Status value, taken from the enum's value names.
    /// </summary>
    private List<string> GetAllState()
    {
        var list = new List<string>();
        foreach (var status in Enum.GetValues(typeof(TaskV2Status)))
        {
            list.Add(status.ToString()!);
        }

        return list;
    }
}
