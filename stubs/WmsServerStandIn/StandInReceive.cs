// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Receive operation: a receive station group's task, kept in memory (not in the seed). Each line
// is received into the pod at the group's station; the order's bin is confirmed line by line.

using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;
using WmsCircle.DataPack.Receive;

namespace WmsServerStandIn;

/// <summary>A line of a receiving task; UsableQty is the quantity to receive.</summary>
public sealed class ReceiveLine : TaskLine
{
    public SeedReceiveOrder Order { get; set; }
    public ReceiveItem Item { get; set; }
    public override string RequestNo => Order.Order.RequestNo;
    public override string AccountNumber => null;
    public override string ProductCode => Item.ProductCode;
    public override int Quantity => Item.Quantity;
}

/// <summary>The receive orders a station group works and their lines in order.</summary>
public sealed class ReceiveTask
{
    public int StationGroupId { get; set; }
    public List<SeedReceiveOrder> Orders { get; } = new();
    public List<ReceiveLine> Lines { get; } = new();
    public ReceiveLine Current => Lines.FirstOrDefault(l => !l.Done);
}

public sealed partial class StandInState
{
    private readonly Dictionary<int, ReceiveTask> _receiveTasks = new();

    public ReceiveTask ReceiveTaskOf(int stationGroupId) => _receiveTasks.GetValueOrDefault(stationGroupId);

    private List<SeedReceiveOrder> PendingReceiveOrders(int stationGroupId) => ReceiveOrders
        .Where(o => o.Order.TaskStatusID == UnAssign && o.Order.StationGroupID == stationGroupId)
        .OrderByDescending(o => o.Order.Priority).ThenBy(o => o.Order.RequestNo)
        .ToList();

    /// <summary>
    /// Starts a receive group's task with its first pending receive orders (each in its own bin,
    /// numbered from 1). Null when the group is unknown, does not receive, is already running, or
    /// has nothing pending.
    /// </summary>
    public ReceiveTask StartReceiveTask(int stationGroupId)
    {
        var state = OperationStateOf(stationGroupId);
        var orders = PendingReceiveOrders(stationGroupId).Take(OrdersPerTask).ToList();
        if (FindStationGroup(stationGroupId) == null || !IsReceiveGroup(stationGroupId) || ReceiveTaskOf(stationGroupId)?.Current != null || orders.Count == 0)
        {
            return null;
        }
        var task = new ReceiveTask { StationGroupId = stationGroupId };
        foreach (var order in orders)
        {
            order.Order.TaskStatusID = Picking;
            order.Order.Status = "PICKING";
            task.Orders.Add(order);
            foreach (var item in order.Items)
            {
                task.Lines.Add(new ReceiveLine
                {
                    AssignId = _nextAssignId++, Order = order, Item = item, Bin = task.Orders.Count, UsableQty = item.Quantity
                });
            }
        }
        _receiveTasks[stationGroupId] = task;
        state.IsOperationRunning = true;
        return task;
    }

    /// <summary>Sets the quantity to receive of the group's current line; false when there is none
    /// or the quantity is not between 0 and the line's quantity.</summary>
    public bool EnterReceiveQty(int stationGroupId, int qty)
    {
        var line = ReceiveTaskOf(stationGroupId)?.Current;
        if (line == null || qty < 0 || qty > line.Item.Quantity)
        {
            return false;
        }
        line.UsableQty = qty;
        return true;
    }

    /// <summary>
    /// Receives the current line when the id is its own and the station is not paused: its quantity
    /// adds to the order's received quantity; a finished order is completed, and with "pause after
    /// the order" set the station pauses. Null when done, else why not.
    /// </summary>
    public string CompleteReceive(int stationGroupId, int itemAssignId)
    {
        var state = OperationStateOf(stationGroupId);
        var task = ReceiveTaskOf(stationGroupId);
        var line = task?.Current;
        if (line == null || line.AssignId != itemAssignId)
        {
            return "not the current line";
        }
        if (state.PauseStatus != 0)
        {
            return "station paused";
        }
        line.Done = true;
        line.Order.Order.RealQty += line.UsableQty;
        if (task.Lines.Where(l => l.Order == line.Order).All(l => l.Done))
        {
            line.Order.Order.TaskStatusID = Complete;
            line.Order.Order.Status = "COMPLETE";
            if (state.OrderStatus != 0)
            {
                state.PauseStatus = 1;
                state.OrderStatus = 0;
            }
        }
        if (task.Current == null)
        {
            state.IsOperationRunning = false;
        }
        return null;
    }

    /// <summary>
    /// The group's current receive line: into the pod at the group's station, its order's bin in
    /// UnConfirmOrder. With no line left only StationGroupId is set.
    /// </summary>
    public OperationReceiveInfoResult ReceiveInfoOf(int stationGroupId)
    {
        var line = ReceiveTaskOf(stationGroupId)?.Current;
        if (line == null)
        {
            return new OperationReceiveInfoResult { StationGroupId = stationGroupId.ToString() };
        }
        var stationId = Stations.FirstOrDefault(s => s.StationGroupId == stationGroupId)?.StationID ?? 0;
        return new OperationReceiveInfoResult
        {
            ItemAssignId = line.AssignId,
            StationGroupId = stationGroupId.ToString(),
            StationId = stationId,
            RequestNo = line.RequestNo,
            Barcode = line.Item.ProductBarcode,
            LotNo = line.Item.LotNo,
            ProductName = line.Item.Name,
            Qty = line.Item.Quantity,
            UsableQty = line.UsableQty,
            PodId = PodStations.FirstOrDefault(p => stationId != 0 && p.StationId == stationId)?.PodId ?? 0,
            Status = line.Order.Order.Status,
            BoxColor = new ColorRGB { ColorR = 0, ColorG = 128, ColorB = 255 },
            UnConfirmOrder = new UnConfirmOrder { OrderNo = line.RequestNo, BinLocation = line.Bin, IsAllComplete = false }
        };
    }
}
