using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Receive;
using WmsServer.Core;

namespace WmsStationUI.ViewModels.Order;

/// <summary>
/// The lines of one receive order, shown by ReceiveTabItemDetails and ReceiveUnAssignTabItemDetails.
/// Each control has its own instance, and a reply is taken only when it answers this instance's
/// last request.
/// </summary>
public partial class ReceiveTabItemDetailsViewModel : ViewModelBase
{
    [ObservableProperty] private string? _requestNo;

    [ObservableProperty] private ObservableCollection<ReceiveItem> _gridData1;

    [ObservableProperty] private ReceiveItem? _selectedItem;

    [ObservableProperty] private bool? _isLoadingOrder;

    private string? _msgId;

    public ICommand SearchCommand { get; }

    public ReceiveTabItemDetailsViewModel()
    {
        GridData1 = [];
        SearchCommand = new RelayCommand(SearchCommandTask);
    }

    /// <summary>
    /// Called by the control when it joins a page or tab; replies reach it only from then on.
    /// </summary>
    public override void OnLoaded()
    {
        NApp.Register<ReceiveItemMessage>(this, ReceiveItem_Handler);
    }

    /// <summary>
    /// Called by the control when it leaves its page or its tab is closed.
    /// </summary>
    public override void OnUnLoaded()
    {
        NApp.UnRegister(this);
    }

    private void SearchCommandTask()
    {
        // An empty number asks for nothing.
        if (string.IsNullOrWhiteSpace(RequestNo))
        {
            return;
        }

        GridData1.Clear();
        var request = new MessageRequest(MessageType.RECEIVE_GET_RECEIVE_ITEM_DESC_REQUEST, new OrderRequestNo(RequestNo.Trim()));
        // The reply carries the request's msgId; other controls' replies are left to them.
        _msgId = request.msgId;
        NApp.SendMessage(this, request);
        IsLoadingOrder = true;
    }

    private void ReceiveItem_Handler(object sender, ReceiveItemMessage e)
    {
        if (e.msgId != _msgId)
        {
            return;
        }

        GridData1.Clear();
        e.GetData()?.ForEach(a => GridData1.Add(a));
        IsLoadingOrder = false;
    }
}
