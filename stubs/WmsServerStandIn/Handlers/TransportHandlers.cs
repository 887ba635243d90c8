// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Transport mode: GET_STATIONS, TRANSPORT_MODE_STATUS, TRANSPORT_MODE_TASK (send a pod to a station
// with a chosen bot). No robot moves: an accepted task keeps its bot busy with the pod.

using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using WmsCircle.DataPack;
using WmsCircle.DataPack.TransportMode;
using WmsServerStandIn.Protocol;

namespace WmsServerStandIn.Handlers;

public sealed partial class StandInHandlers
{
    /// <summary>
    /// GET_STATIONS (StationGroupIdRequest): every station of every group (StationMessage:
    /// List&lt;Station&gt;). The client itself leaves out the stations of its own group.
    /// </summary>
    [Handles(MessageType.GET_STATIONS)]
    private IEnumerable<Outgoing> GetStations(StationSession session, StandInRequest request) =>
        One(ForLoggedIn(session, request, () => State.Stations.OrderBy(s => s.StationID).ToList()));

    /// <summary>
    /// TRANSPORT_MODE_STATUS (StationGroupIdRequest; the client polls it every 1.5 s): the group's
    /// TransportModeStationStatus: pods at its stations, and every bot with TaskPodID 0 when idle or
    /// the pod of its current task. Not logged in, or an unknown group: result "NONE" with empty lists.
    /// </summary>
    [Handles(MessageType.TRANSPORT_MODE_STATUS)]
    private IEnumerable<Outgoing> TransportModeStatus(StationSession session, StandInRequest request)
    {
        // StationGroupIdRequest's constructor reads the client's SystemConfig (unset here), so read the field.
        var groupId = ReadInt(request.DataAs<JObject>(), nameof(StationGroupIdRequest.StationGroupId)) ?? session.StationGroupId;
        if (!session.IsLoggedIn || State.FindStationGroup(groupId) == null)
        {
            return One(Reply.None(request, new TransportModeStationStatus
            {
                StationGroupId = groupId.ToString(),
                PodList = new(),
                BotTaskStatus = new(),
                UpdateTime = StandInState.Now()
            }));
        }
        return One(Reply.Success(request, State.TransportStatusOf(groupId)));
    }

    /// <summary>
    /// TRANSPORT_MODE_TASK (TransportOrderTordatra {OrderName, PodId, StationId, BotId, TaskParams}):
    /// answers the same order with TaskParams["result"] = "true" when the pod, station and bot exist,
    /// the bot is idle and the pod is not moving already; the bot is then bound to the pod and station,
    /// so the next status shows it busy. Otherwise result "NONE" with TaskParams["result"] = "false"
    /// and TaskParams["message"] = the reason (the client shows it as is).
    /// </summary>
    [Handles(MessageType.TRANSPORT_MODE_TASK)]
    private IEnumerable<Outgoing> TransportModeTask(StationSession session, StandInRequest request)
    {
        var order = request.DataAs<TransportOrderTordatra>();
        var reason = session.IsLoggedIn ? State.RefuseTransport(order) : "Not logged in";
        order ??= new TransportOrderTordatra();
        order.TaskParams ??= new Dictionary<string, string>();

        if (reason != null)
        {
            order.TaskParams["result"] = "false";
            order.TaskParams["message"] = reason;
            Log.LogInformation("{Session}: transport order {Order} refused: {Reason}", session, order.OrderName, reason);
            return One(Reply.None(request, order));
        }

        var bot = State.StartTransport(order);
        order.TaskParams["result"] = "true";
        order.TaskParams.Remove("message");
        Log.LogInformation("{Session}: transport order {Order}: bot {Bot} takes pod {Pod} to station {Station} (task {Task})",
            session, order.OrderName, bot.BotId, order.PodId, order.StationId, bot.TaskId);
        return One(Reply.Success(request, order));
    }

    private static int? ReadInt(JObject body, string name)
    {
        var token = body?.GetValue(name, StringComparison.OrdinalIgnoreCase);
        return token != null && int.TryParse(token.ToString(), out var value) ? value : null;
    }
}
