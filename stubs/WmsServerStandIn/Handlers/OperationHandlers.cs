// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Delivery operation screens: open/close a station group, statistics, start task, pause, picks,
// quantity changes and label prints.

using Microsoft.Extensions.Logging;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;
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

    /// <summary>DELIVERY_OPERATION_STATISTICS (StationGroupIdRequest): the group's statistics.</summary>
    [Handles(MessageType.DELIVERY_OPERATION_STATISTICS)]
    private IEnumerable<Outgoing> OperationStatistics(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<StationGroupIdRequest>();
        if (body == null)
        {
            return One(Reply.None(request, null));
        }
        var replies = new List<Outgoing> { Reply.Success(request, State.StatisticsOf(body.StationGroupId)) };
        if (State.TaskOf(body.StationGroupId) != null)
        {
            replies.Add(Reply.Push(session, MessageType.DELIVERY_OPERATION_ORDER_INFO, State.OrderInfoOf(body.StationGroupId)));
        }
        return replies;
    }

    /// <summary>
    /// DELIVERY_EXECUTE_ORDER_TASK_REQUEST / EXECUTE_GROUP_RECEIVE_REQUEST (StartOperationRequest):
    /// starts the group's task (ResultNavStatus 1) and pushes the statistics and the first pick;
    /// nothing pending or already running: Status 0.
    /// </summary>
    [Handles(MessageType.DELIVERY_EXECUTE_ORDER_TASK_REQUEST)]
    [Handles(MessageType.EXECUTE_GROUP_RECEIVE_REQUEST)]
    private IEnumerable<Outgoing> StartTask(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<StartOperationRequest>();
        var groupId = body?.StationGroupid ?? 0;
        var task = State.StartTask(groupId);
        if (task == null)
        {
            return One(Reply.Success(request, new ResultNavStatus { Status = 0, Message = "Nothing to start" }));
        }
        Log.LogInformation("{Session}: group {Group} starts {Orders} orders", session, groupId, task.Orders.Count);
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

    /// <summary>The group's statistics and order info, to every session that has it open.</summary>
    private IEnumerable<Outgoing> PushOperation(int stationGroupId)
    {
        var statistics = State.StatisticsOf(stationGroupId);
        var info = State.OrderInfoOf(stationGroupId);
        foreach (var target in _openStationGroups.Where(p => p.Value == stationGroupId && p.Key.IsOpen).Select(p => p.Key).ToList())
        {
            yield return Reply.Push(target, MessageType.DELIVERY_OPERATION_STATISTICS, statistics);
            yield return Reply.Push(target, MessageType.DELIVERY_OPERATION_ORDER_INFO, info);
        }
    }
}
