// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Operation screens: open/close a station group, statistics, start task, pause, picks, quantity
// changes, change of bin and label prints; receiving's quantity and confirmation.

using Microsoft.Extensions.Logging;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;
using WmsCircle.DataPack.Receive;
using WmsServerStandIn.Protocol;

namespace WmsServerStandIn.Handlers;

public sealed partial class StandInHandlers
{
    /// <summary>The station group each session has open on an operation screen.</summary>
    private readonly Dictionary<StationSession, int> _openStationGroups = new();

    /// <summary>
    /// DELIVERY_ADD_ADMIN_USER_SESSION_TO_STATION_GROUP (StationGroupIdRequest): the session opened
    /// the group's operation screen; later pushes of the group go to it. An unknown group: NONE.
    /// </summary>
    [Handles(MessageType.DELIVERY_ADD_ADMIN_USER_SESSION_TO_STATION_GROUP)]
    private IEnumerable<Outgoing> OpenStationGroup(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<StationGroupIdRequest>();
        if (body == null || State.FindStationGroup(body.StationGroupId) == null)
        {
            return One(Reply.None(request, body));
        }
        _openStationGroups[session] = body.StationGroupId;
        Log.LogInformation("{Session}: opens station group {Group}", session, body.StationGroupId);
        return One(Reply.Success(request, body));
    }

    /// <summary>
    /// DELIVERY_REMOVE_ADMIN_USER_SESSION_TO_STATION_GROUP (StationGroupIdRequest): the session
    /// closed the group's screen; it gets no more pushes of the group.
    /// </summary>
    [Handles(MessageType.DELIVERY_REMOVE_ADMIN_USER_SESSION_TO_STATION_GROUP)]
    private IEnumerable<Outgoing> CloseStationGroup(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<StationGroupIdRequest>();
        if (body != null && _openStationGroups.TryGetValue(session, out var open) && open == body.StationGroupId)
        {
            _openStationGroups.Remove(session);
            Log.LogInformation("{Session}: closes station group {Group}", session, body.StationGroupId);
        }
        return One(Reply.Success(request, body));
    }

    /// <summary>Whether the session has the station group open.</summary>
    public bool HasOpen(StationSession session, int stationGroupId) =>
        _openStationGroups.TryGetValue(session, out var open) && open == stationGroupId;

    /// <summary>DELIVERY_OPERATION_STATISTICS (StationGroupIdRequest): the group's statistics, and
    /// its current line when it has a task.</summary>
    [Handles(MessageType.DELIVERY_OPERATION_STATISTICS)]
    private IEnumerable<Outgoing> OperationStatistics(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<StationGroupIdRequest>();
        if (body == null)
        {
            return One(Reply.None(request, null));
        }
        var replies = new List<Outgoing> { Reply.Success(request, State.StatisticsOf(body.StationGroupId)) };
        if (State.LinesOf(body.StationGroupId) != null)
        {
            replies.Add(InfoPush(session, body.StationGroupId));
        }
        return replies;
    }

    /// <summary>
    /// DELIVERY_EXECUTE_ORDER_TASK_REQUEST / EXECUTE_GROUP_RECEIVE_REQUEST (StartOperationRequest):
    /// starts the group's picking / receiving task (ResultNavStatus 1) and pushes the statistics
    /// and the first line; nothing pending or already running: Status 0.
    /// </summary>
    [Handles(MessageType.DELIVERY_EXECUTE_ORDER_TASK_REQUEST)]
    [Handles(MessageType.EXECUTE_GROUP_RECEIVE_REQUEST)]
    private IEnumerable<Outgoing> StartTask(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<StartOperationRequest>();
        var groupId = body?.StationGroupid ?? 0;
        var orders = request.MessageType == MessageType.EXECUTE_GROUP_RECEIVE_REQUEST
            ? State.StartReceiveTask(groupId)?.Orders.Count
            : State.StartTask(groupId)?.Orders.Count;
        if (orders == null)
        {
            return One(Reply.Success(request, new ResultNavStatus { Status = 0, Message = "Nothing to start" }));
        }
        Log.LogInformation("{Session}: group {Group} starts {Orders} orders", session, groupId, orders);
        var replies = new List<Outgoing> { Reply.Success(request, new ResultNavStatus { Status = 1, Message = "Task started" }) };
        replies.AddRange(PushOperation(groupId));
        return replies;
    }

    /// <summary>
    /// DELIVERY_UPDATE_OPERATION_STATUS (UpdateOperationStatus): sets the group's pause (Status)
    /// and pause-after-order (OrderStatus) flags and pushes the new state.
    /// </summary>
    [Handles(MessageType.DELIVERY_UPDATE_OPERATION_STATUS)]
    private IEnumerable<Outgoing> UpdateOperationStatus(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<UpdateOperationStatus>();
        if (body == null || State.FindStationGroup(body.StationGroupId) == null)
        {
            return One(Reply.None(request, body));
        }
        var state = State.OperationStateOf(body.StationGroupId);
        state.PauseStatus = body.Status;
        state.OrderStatus = body.OrderStatus;
        var replies = new List<Outgoing> { Reply.Success(request, body) };
        replies.AddRange(PushOperation(body.StationGroupId));
        return replies;
    }

    /// <summary>
    /// DELIVERY_COMPLETE_ITEM_ASSIGN_REQUEST (DeliveryItemAssignCompleteRequest): completes the
    /// current pick (OperationScanResult 1) and pushes the next one and the statistics.
    /// </summary>
    [Handles(MessageType.DELIVERY_COMPLETE_ITEM_ASSIGN_REQUEST)]
    private IEnumerable<Outgoing> CompleteItemAssign(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<DeliveryItemAssignCompleteRequest>();
        var refused = body == null ? "no request" : State.CompleteAssign(body.StationGroupId, body.DeliveryItemAssignId);
        if (refused != null)
        {
            return One(Reply.Success(request, new OperationScanResult { ResultCode = 0, ResultDetail = refused }));
        }
        var replies = new List<Outgoing> { Reply.Success(request, new OperationScanResult { ResultCode = 1, ResultDetail = "OK" }) };
        replies.AddRange(PushOperation(body.StationGroupId));
        return replies;
    }

    /// <summary>
    /// DELIVERY_UPDATE_ITEM_ASSIGN_QTY_REQUEST (OperationEnterQtyRequest): a short pick of the
    /// current line; OperationChangeQtyResult 1 with the new quantity, else 0.
    /// </summary>
    [Handles(MessageType.DELIVERY_UPDATE_ITEM_ASSIGN_QTY_REQUEST)]
    private IEnumerable<Outgoing> ChangeItemAssignQty(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<OperationEnterQtyRequest>();
        if (body == null || !State.ChangeQty(body.StationGroupId, body.AssignItemId, body.Qty))
        {
            return One(Reply.Success(request, new OperationChangeQtyResult { ResultCode = 0, ResultDetail = "Quantity refused", Qty = 0 }));
        }
        var replies = new List<Outgoing> { Reply.Success(request, new OperationChangeQtyResult { ResultCode = 1, ResultDetail = "OK", Qty = body.Qty }) };
        replies.AddRange(PushOperation(body.StationGroupId));
        return replies;
    }

    /// <summary>
    /// DELIVERY_COMPLETE_PRINT (DeliveryPrintRequest): the label was printed; DeliveryPrintResult
    /// 1, or 0 for an unknown print.
    /// </summary>
    [Handles(MessageType.DELIVERY_COMPLETE_PRINT)]
    private IEnumerable<Outgoing> CompletePrint(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<DeliveryPrintRequest>();
        var done = body != null && State.CompletePrint(body.StationGroupId, body.DeliveryPrintId);
        return One(Reply.Success(request, new DeliveryPrintResult { ResultCode = done ? 1 : 0, ResultDetail = done ? "OK" : "Unknown print" }));
    }

    /// <summary>
    /// DELIVERY_OPERATION_CHANGE_BIN (ScanBinRequest {RequestNo, StationGroupId}): the order of the
    /// group's current line moves to a free bin (ScanBinResult 1) and the new line info is pushed;
    /// not the current line's order: Result 0.
    /// </summary>
    [Handles(MessageType.DELIVERY_OPERATION_CHANGE_BIN)]
    private IEnumerable<Outgoing> ChangeBin(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<ScanBinRequest>();
        if (body == null || !State.ChangeBin(body.StationGroupId, body.RequestNo))
        {
            return One(Reply.Success(request, new ScanBinResult { Result = 0, Desc = "Not the current order" }));
        }
        var replies = new List<Outgoing> { Reply.Success(request, new ScanBinResult { Result = 1, Desc = "OK" }) };
        replies.AddRange(PushOperation(body.StationGroupId));
        return replies;
    }

    /// <summary>
    /// OPERATION_RECEIVE_ENTER_QTY (OperationReceiveEnterQtyRequest {Qty}): the quantity to receive
    /// of the current line of the group the session has open; the new line info is pushed.
    /// </summary>
    [Handles(MessageType.OPERATION_RECEIVE_ENTER_QTY)]
    private IEnumerable<Outgoing> EnterReceiveQty(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<OperationReceiveEnterQtyRequest>();
        if (body == null || !_openStationGroups.TryGetValue(session, out var groupId) || !State.EnterReceiveQty(groupId, body.Qty))
        {
            return One(Reply.None(request, body));
        }
        var replies = new List<Outgoing> { Reply.Success(request, body) };
        replies.AddRange(PushOperation(groupId));
        return replies;
    }

    /// <summary>
    /// OPERATION_RECEIVE_COMPLETE_CONFIRM (ReceiveOperationCompleteRequest): receives the current
    /// line (OperationCompleteStatus "OK", else why not) and pushes the next one and the statistics.
    /// </summary>
    [Handles(MessageType.OPERATION_RECEIVE_COMPLETE_CONFIRM)]
    private IEnumerable<Outgoing> CompleteReceive(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<ReceiveOperationCompleteRequest>();
        var refused = body == null ? "no request" : State.CompleteReceive(body.StationGroupId, body.ItemAssignId);
        if (refused != null)
        {
            return One(Reply.None(request, new OperationCompleteStatus { Status = refused }));
        }
        var replies = new List<Outgoing> { Reply.Success(request, new OperationCompleteStatus { Status = "OK" }) };
        replies.AddRange(PushOperation(body.StationGroupId));
        return replies;
    }

    /// <summary>The group's statistics and current line info, to every session that has it open.</summary>
    private IEnumerable<Outgoing> PushOperation(int stationGroupId)
    {
        var statistics = State.StatisticsOf(stationGroupId);
        foreach (var target in _openStationGroups.Where(p => p.Value == stationGroupId && p.Key.IsOpen).Select(p => p.Key).ToList())
        {
            yield return Reply.Push(target, MessageType.DELIVERY_OPERATION_STATISTICS, statistics);
            yield return InfoPush(target, stationGroupId);
        }
    }

    /// <summary>The group's current line: receive info for a receive group, else the order info.</summary>
    private Outgoing InfoPush(StationSession target, int stationGroupId) => State.IsReceiveGroup(stationGroupId)
        ? Reply.Push(target, MessageType.OPERATION_RECEIVE_INFO, State.ReceiveInfoOf(stationGroupId))
        : Reply.Push(target, MessageType.DELIVERY_OPERATION_ORDER_INFO, State.OrderInfoOf(stationGroupId));
}
