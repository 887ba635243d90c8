// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Delivery operation: a station group's picking task, kept in memory (not in the seed); what the
// picking and receiving tasks share (bins, statistics).

using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;
using WmsCircle.Enums;

namespace WmsServerStandIn;

/// <summary>One line of a started task: an order line put into the order's bin.</summary>
public abstract class TaskLine
{
    public int AssignId { get; set; }
    public int Bin { get; set; }
    public int UsableQty { get; set; }
    public bool Done { get; set; }
    public abstract string RequestNo { get; }
    public abstract string AccountNumber { get; }
    public abstract string ProductCode { get; }
    public abstract int Quantity { get; }
}

/// <summary>A line of a picking task.</summary>
public sealed class PickLine : TaskLine
{
    public SeedDeliveryOrder Order { get; set; }
    public DeliveryItem Item { get; set; }
    public override string RequestNo => Order.Order.RequestNo;
    public override string AccountNumber => Order.Order.AccountNumber;
    public override string ProductCode => Item.ProductCode;
    public override int Quantity => Item.Quantity;
}

/// <summary>The orders a station group picks, their lines in order, and the prints of the
/// completed orders not yet reported.</summary>
public sealed class PickTask
{
    public int StationGroupId { get; set; }
    public List<SeedDeliveryOrder> Orders { get; } = new();
    public List<PickLine> Lines { get; } = new();
    public List<DeliveryPrint> Prints { get; } = new();
    public PickLine Current => Lines.FirstOrDefault(l => !l.Done);
}

public sealed partial class StandInState
{
    /// <summary>How many pending orders one start of the task takes.</summary>
    public const int OrdersPerTask = 2;

    private const int UnAssign = 0;
    private const int Picking = 7;
    private const int Complete = 8;

    private readonly Dictionary<int, PickTask> _tasks = new();
    private int _nextAssignId = 1;
    private int _nextPrintId = 1;

    /// <summary>The group's operation state, added to the list so that changes last.</summary>
    public StationGroupState OperationStateOf(int stationGroupId)
    {
        var state = StateOfStationGroup(stationGroupId);
        if (!StationGroupStates.Contains(state))
        {
            StationGroupStates.Add(state);
        }
        return state;
    }

    public PickTask TaskOf(int stationGroupId) => _tasks.GetValueOrDefault(stationGroupId);

    private List<SeedDeliveryOrder> PendingOrders(int stationGroupId) => DeliveryOrders
        .Where(o => o.Order.TaskStatusID == UnAssign && o.Order.StationGroupID == stationGroupId.ToString())
        .OrderByDescending(o => o.Order.Priority).ThenBy(o => o.Order.RequestNo)
        .ToList();

    /// <summary>Whether the group receives (its task type is RECEIVE) rather than picks.</summary>
    public bool IsReceiveGroup(int stationGroupId) =>
        StateOfStationGroup(stationGroupId).TaskType == nameof(OrderType.RECEIVE);

    /// <summary>The lines of the group's task, picking or receiving; null when it has none.</summary>
    public IEnumerable<TaskLine> LinesOf(int stationGroupId) => IsReceiveGroup(stationGroupId)
        ? ReceiveTaskOf(stationGroupId)?.Lines
        : TaskOf(stationGroupId)?.Lines;

    /// <summary>
    /// Starts the group's task with its first pending orders (each in its own bin, numbered from 1).
    /// Null when the group is unknown, receives, already running, or has nothing pending.
    /// </summary>
    public PickTask StartTask(int stationGroupId)
    {
        var state = OperationStateOf(stationGroupId);
        var orders = PendingOrders(stationGroupId).Take(OrdersPerTask).ToList();
        if (FindStationGroup(stationGroupId) == null || IsReceiveGroup(stationGroupId) || TaskOf(stationGroupId)?.Current != null || orders.Count == 0)
        {
            return null;
        }
        var task = new PickTask { StationGroupId = stationGroupId };
        foreach (var order in orders)
        {
            order.Order.TaskStatusID = Picking;
            order.Order.Status = "PICKING";
            task.Orders.Add(order);
            foreach (var item in order.Items)
            {
                task.Lines.Add(new PickLine
                {
                    AssignId = _nextAssignId++, Order = order, Item = item, Bin = task.Orders.Count, UsableQty = item.Quantity
                });
            }
        }
        _tasks[stationGroupId] = task;
        state.IsOperationRunning = true;
        return task;
    }

    /// <summary>
    /// Completes the current line when the id is its own and the station is not paused. A finished
    /// order is completed and gets a print; with "pause after the order" set, the station pauses.
    /// </summary>
    public string CompleteAssign(int stationGroupId, int assignId)
    {
        var state = OperationStateOf(stationGroupId);
        var line = TaskOf(stationGroupId)?.Current;
        if (line == null || line.AssignId != assignId)
        {
            return "not the current pick";
        }
        if (state.PauseStatus != 0)
        {
            return "station paused";
        }
        line.Done = true;
        var task = TaskOf(stationGroupId);
        var orderLines = task.Lines.Where(l => l.Order == line.Order).ToList();
        if (orderLines.All(l => l.Done))
        {
            line.Order.Order.TaskStatusID = Complete;
            line.Order.Order.Status = "COMPLETE";
            task.Prints.Add(new DeliveryPrint
            {
                DeliveryPrintID = _nextPrintId++,
                RequestNo = line.Order.Order.RequestNo,
                StationGroupId = stationGroupId,
                AccountNumber = line.Order.Order.AccountNumber,
                BinLocation = line.Bin,
                Items = orderLines.Count,
                Qty = orderLines.Sum(l => l.Item.Quantity),
                UsableQty = orderLines.Sum(l => l.UsableQty),
                BinBarcode = $"BIN-{stationGroupId}-{line.Bin}",
                UpdateTime = Now(),
                CreteTime = Now()
            });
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

    /// <summary>Sets the usable quantity of the current line; false when it is not the current
    /// one or the quantity is not between 0 and the line's quantity.</summary>
    public bool ChangeQty(int stationGroupId, int assignId, int qty)
    {
        var line = TaskOf(stationGroupId)?.Current;
        if (line == null || line.AssignId != assignId || qty < 0 || qty > line.Item.Quantity)
        {
            return false;
        }
        line.UsableQty = qty;
        return true;
    }

    /// <summary>Marks a print as printed and drops it from those still to show.</summary>
    public bool CompletePrint(int stationGroupId, int deliveryPrintId)
    {
        var print = TaskOf(stationGroupId)?.Prints.FirstOrDefault(p => p.DeliveryPrintID == deliveryPrintId);
        if (print == null)
        {
            return false;
        }
        print.PrintFlag = 1;
        return true;
    }

    /// <summary>
    /// Moves the order of the group's current line (picking or receiving) to the lowest bin no
    /// order of the task is in; false when the request number is not the current line's.
    /// </summary>
    public bool ChangeBin(int stationGroupId, string requestNo)
    {
        var lines = LinesOf(stationGroupId)?.ToList();
        var line = lines?.FirstOrDefault(l => !l.Done);
        if (line == null || line.RequestNo != requestNo)
        {
            return false;
        }
        var bin = Enumerable.Range(1, lines.Count + 1).First(b => lines.All(l => l.Bin != b));
        foreach (var orderLine in lines.Where(l => l.RequestNo == requestNo))
        {
            orderLine.Bin = bin;
        }
        return true;
    }

    /// <summary>The bins of the task's orders while a line is left; none after the last.</summary>
    private static List<int> BinsOf(IEnumerable<TaskLine> lines) =>
        lines != null && lines.Any(l => !l.Done) ? lines.Select(l => l.Bin).Distinct().Order().ToList() : new List<int>();

    /// <summary>The group's counters (pending delivery or receive orders), its task's orders and its pause state.</summary>
    public DeliveryOperationStatistics StatisticsOf(int stationGroupId)
    {
        var state = OperationStateOf(stationGroupId);
        var pending = IsReceiveGroup(stationGroupId)
            ? PendingReceiveOrders(stationGroupId).Select(o => o.Items.Select(i => (i.ProductCode, i.Quantity)).ToList()).ToList()
            : PendingOrders(stationGroupId).Select(o => o.Items.Select(i => (i.ProductCode, i.Quantity)).ToList()).ToList();
        var lines = LinesOf(stationGroupId)?.ToList() ?? new List<TaskLine>();
        var remaining = lines.Where(l => !l.Done).ToList();
        return new DeliveryOperationStatistics
        {
            UnAssignStatistics = new DeliveryUnAssignStatistics
            {
                Orders = pending.Count,
                Items = pending.Sum(o => o.Count),
                Products = pending.Sum(o => o.Select(i => i.ProductCode).Distinct().Count()),
                Qty = pending.Sum(o => o.Sum(i => i.Quantity))
            },
            PickingStatistics = new DeliveryPickingStatistics
            {
                Orders = lines.Select(l => l.RequestNo).Distinct().Count(),
                Items = lines.Count,
                Products = lines.Select(l => l.ProductCode).Distinct().Count(),
                Qty = lines.Sum(l => l.Quantity),
                UnAssignItems = remaining.Count,
                UnAssignProducts = remaining.Select(l => l.ProductCode).Distinct().Count(),
                UnAssignQty = remaining.Sum(l => l.UsableQty)
            },
            PickingRequestStatistics = lines.GroupBy(l => l.RequestNo).Select(g => new DeliveryPickingRequestNoStatistics
            {
                RequestNo = g.Key,
                AccountNumber = NumberIn(g.First().AccountNumber),
                BinLocation = g.First().Bin,
                Items = g.Count(),
                Products = g.Select(l => l.ProductCode).Distinct().Count(),
                Qty = g.Sum(l => l.Quantity),
                UnAssignProducts = g.Where(l => !l.Done).Select(l => l.ProductCode).Distinct().Count(),
                UnAssignQty = g.Where(l => !l.Done).Sum(l => l.UsableQty)
            }).ToList(),
            OrderStatus = state.OrderStatus,
            PauseStatus = state.PauseStatus,
            IsOperationRunning = state.IsOperationRunning
        };
    }

    /// <summary>The group's current pick (null when none), its bins, and the prints not yet made.</summary>
    public OperationDeliveryInfoResult OrderInfoOf(int stationGroupId)
    {
        var state = OperationStateOf(stationGroupId);
        var task = TaskOf(stationGroupId);
        var line = task?.Current;
        return new OperationDeliveryInfoResult
        {
            DeliveryItemAssignPicking = line == null ? null : new DeliveryItemAssignPicking
            {
                DeliveryItemID = line.Item.DeliveryItemID,
                StationGroupID = stationGroupId,
                StationId = Stations.FirstOrDefault(s => s.StationGroupId == stationGroupId)?.StationID ?? 0,
                RequestNo = line.Order.Order.RequestNo,
                AccountNumber = line.Order.Order.AccountNumber,
                ProductCode = line.Item.ProductCode,
                ProductBarcode = line.Item.ProductBarcode,
                Name = line.Item.Name,
                ShortName = line.Item.ShortName,
                Quantity = line.Item.Quantity,
                DeliveryItemAssignID = line.AssignId,
                AssignPodId = PodOfLocation(line.Item.LocationBarcode),
                AssignQty = line.Item.Quantity,
                AssignUsableQty = line.UsableQty,
                AssignLocationBarcode = line.Item.LocationBarcode,
                BinLocation = line.Bin,
                BinBarcode = $"BIN-{stationGroupId}-{line.Bin}",
                BinColor = "0,128,255"
            },
            BoxColor = new ColorRGB { ColorR = 0, ColorG = 128, ColorB = 255 },
            DeliveryPrints = task?.Prints.Where(p => p.PrintFlag == 0).ToList() ?? new List<DeliveryPrint>(),
            Bins = BinsOf(task?.Lines),
            StationGroupOperationStatus = new UpdateOperationStatus(stationGroupId)
            {
                Status = state.PauseStatus,
                OrderStatus = state.OrderStatus
            }
        };
    }

    /// <summary>The pod number in a location barcode such as "P102-A-02"; 0 when there is none.</summary>
    private static int PodOfLocation(string location) => NumberIn(location);

    /// <summary>The first run of digits in a text ("ACC-004": 4, "P102-A-02": 102); 0 when none.</summary>
    private static int NumberIn(string text)
    {
        var digits = new string((text ?? "").SkipWhile(c => !char.IsDigit(c)).TakeWhile(char.IsDigit).ToArray());
        return int.TryParse(digits, out var number) ? number : 0;
    }
}
