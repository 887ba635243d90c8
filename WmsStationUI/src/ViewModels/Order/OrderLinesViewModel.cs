using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WmsCircle.DataPack;
using WmsServer.Core;

namespace WmsStationUI.ViewModels.Order;

/// <summary>
/// The lines of one order, asked for by its number with the request type <typeparamref name="TMessage"/>
/// answers under. Each control has its own instance, and a reply is taken only when it answers this
/// instance's last request.
/// </summary>
public abstract partial class OrderLinesViewModel<TItem, TMessage> : ViewModelBase
    where TItem : class
    where TMessage : BaseMessageList<TItem>, new()
{
    [ObservableProperty] private string? _requestNo;

    [ObservableProperty] private ObservableCollection<TItem> _gridData;

    [ObservableProperty] private TItem? _selectedItem;

    [ObservableProperty] private bool? _isLoadingOrder;

    private string? _msgId;

    public ICommand SearchCommand { get; }

    protected OrderLinesViewModel()
    {
        GridData = [];
        SearchCommand = new RelayCommand(SearchCommandTask);
    }

    /// <summary>
    /// Called by the control when it joins a page or tab; replies reach it only from then on.
    /// </summary>
    public override void OnLoaded()
    {
        NApp.Register<TMessage>(this, Lines_Handler);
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

        GridData.Clear();
        var request = new MessageRequest(new TMessage().messageType, new OrderRequestNo(RequestNo.Trim()));
        // The reply carries the request's msgId; other controls' replies are left to them.
        _msgId = request.msgId;
        NApp.SendMessage(this, request);
        IsLoadingOrder = true;
    }

    private void Lines_Handler(object sender, TMessage e)
    {
        if (e.msgId != _msgId)
        {
            return;
        }

        GridData.Clear();
        e.GetData()?.ForEach(a => GridData.Add(a));
        IsLoadingOrder = false;
    }
}
