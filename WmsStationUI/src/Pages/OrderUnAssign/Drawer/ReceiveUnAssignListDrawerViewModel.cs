/*
 * View model for a search drawer that collects a date range plus optional barcode, product code
 * and request number filters. On Search it checks that both dates are set, builds a first-page
 * receive request and sends it with the host id through MApp.Send, then raises RequestClose.
 * Cancel only raises RequestClose.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Irihi.Avalonia.Shared.Contracts;
using WmsCircle.DataPack.Receive;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Core;
using WmsServer.Utils;

namespace WmsStationUI.Pages.OrderUnAssign.Drawer;

public partial class ReceiveUnAssignListDrawerViewModel : ObservableObject, IDialogContext
{
    /// <summary>
    /// Given at construction and sent unchanged with every search message.
    /// </summary>
    private string _hostId;

    [ObservableProperty] private string _receiveSearchDrawerTitle;
    [ObservableProperty] private DateTime? _startDate;
    [ObservableProperty] private DateTime? _endDate;

    [ObservableProperty] private string _productBarcode;
    [ObservableProperty] private string _productCode;
    [ObservableProperty] private string _requestNo;
    [ObservableProperty] private bool? _isStationGroupVisible;
    public ICommand SearchCommand { get; }
    public ICommand CancelCommand { get; }

    public ReceiveUnAssignListDrawerViewModel(string hostId)
    {
        _hostId = hostId;

        // The default range spans five whole days, for example the 6th through the 10th when today
        // is the 10th.
        _startDate = DateTime.Today.AddDays(-4);
        _endDate = DateTime.Today;

        _receiveSearchDrawerTitle = "Receive Search";

        SearchCommand = new RelayCommand(SearchCommand_Handler);
        CancelCommand = new RelayCommand(CancelCommand_handler);

        CheckRole();
    }

    private void CancelCommand_handler()
    {
        this.Close();
    }

    private void SearchCommand_Handler()
    {
        var request = GetReceivePageRequest();
        // A null request means a date was missing and a warning was shown, so the drawer stays
        // open for the user to correct it.
        if (request == null) return;

        MApp.Send(new ReceivePageSearch(request, _hostId));
        
        // Closing happens only after the message has been sent.
        this.Close();
    }
    
    private ReceivePageRequest GetReceivePageRequest()
    {
        if (StartDate is null || EndDate is null)
        {
            ToastUtils.ShowWarning(ResLanguage.Info_is_not_null);
            return null;
        }

        // The picked local dates are sent as whole days, starting at the start day's midnight.
        var startStr = StartDate.Value.ToString("yyyy-MM-dd 00:00:00");
        
        // The end date is sent as the end of that day, so the end day's orders are included.
        var endStr = EndDate.Value.ToString("yyyy-MM-dd 23:59:59");

        // Every search starts at page 1. The page size is read from configuration on each call,
        // and the station group and order status values are fixed.
        var request = new ReceivePageRequest()
        {
            StationGroupId = -1,
            OrderStatusId = 0,
            StartTime = startStr,
            EndTime = endStr,
            ProductBarcode = this.ProductBarcode,
            RequestNo = this.RequestNo,
            ProductCode = this.ProductCode,
            CurrentPage = 1,
            EveryPageCount = WmsCircle.Config.WmsConfig.GetReceiveListPage()
        };

        return request;
    }

    private void CheckRole()
    {
    }

    #region

    public void Close()
    {
        // A null result is passed because the drawer returns no value to its host.
        RequestClose?.Invoke(this, null);
    }

    public event EventHandler<object?> RequestClose;

    #endregion
}
