// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Delivery and receive orders: derived fields at load, and the filtered, paged lists the order
// screens ask for (Handlers/OrderHandlers.cs).

using System.Globalization;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Receive;
using WmsCircle;

namespace WmsServerStandIn;

public sealed partial class StandInState
{
    /// <summary>Page size when a request asks for none (EveryPageCount 0 or less) and the config names none.</summary>
    public const int DefaultListPageSize = 10;

    /// <summary>
    /// Fills what an order's lines and the seed's lists decide: each line's RequestNo, the status
    /// names, the order's Items (lines), Products (distinct product codes) and TotalQty (sum of
    /// quantities), and a delivery order's DeliveryTypeName and ItemsDetails (its lines, which the
    /// list answer carries for the order card).
    /// </summary>
    private void NormaliseOrders()
    {
        foreach (var order in DeliveryOrders.Concat(ArchivedDeliveryOrders))
        {
            if (order.Order == null || string.IsNullOrEmpty(order.Order.RequestNo))
            {
                throw new InvalidDataException("Seed delivery order without Order.RequestNo.");
            }
            order.Items ??= new();
            var o = order.Order;
            foreach (var line in order.Items)
            {
                line.RequestNo = o.RequestNo;
                line.Status ??= StatusName(line.TaskStatusID);
            }
            o.Status = StatusName(o.TaskStatusID) ?? o.Status;
            o.Items = order.Items.Count;
            o.Products = order.Items.Select(i => i.ProductCode).Distinct().Count();
            o.TotalQty = order.Items.Sum(i => i.Quantity);
            o.DeliveryTypeName = DeliveryTypes.FirstOrDefault(t => t.DeliveryTypeID == o.DeliveryTypeID)?.DeliveryTypeName ?? o.DeliveryTypeName;
            o.ItemsDetails = order.Items;
        }
        foreach (var order in ReceiveOrders)
        {
            if (order.Order == null || string.IsNullOrEmpty(order.Order.RequestNo))
            {
                throw new InvalidDataException("Seed receive order without Order.RequestNo.");
            }
            order.Items ??= new();
            var o = order.Order;
            foreach (var line in order.Items)
            {
                line.RequestNo = o.RequestNo;
                line.Status ??= StatusName(line.TaskStatusID);
            }
            o.Status = StatusName(o.TaskStatusID) ?? o.Status;
            o.Items = order.Items.Count;
            o.Products = order.Items.Select(i => i.ProductCode).Distinct().Count();
            o.TotalQty = order.Items.Sum(i => i.Quantity);
        }
    }

    /// <summary>The name of a task status id: from the seed's task statuses, else the TaskV2Status name.</summary>
    public string StatusName(int id) =>
        TaskStatuses.FirstOrDefault(s => s.TaskStatusID == id)?.Status
        ?? (Enum.IsDefined(typeof(TaskV2Status), id) ? ((TaskV2Status)id).ToString() : null);

    // ---- lists ----

    /// <summary>One page of live (or archived) delivery orders matching <paramref name="filter"/>.</summary>
    public DeliveryPageResult DeliveryPage(OrderFilter filter, bool archived)
    {
        var matching = (archived ? ArchivedDeliveryOrders : DeliveryOrders)
            .Where(d => filter.Matches(d))
            .Select(d => d.Order)
            .OrderByDescending(o => o.Priority)
            .ThenBy(o => o.RequestNo, StringComparer.Ordinal)
            .ToList();
        var (items, page, totalPage) = Slice(matching, filter, "DELIVERY_LIST_PAGE");
        return new DeliveryPageResult { Items = items, CurrentPage = page, Total = matching.Count, TotalPage = totalPage };
    }

    /// <summary>One page of receive orders matching <paramref name="filter"/>.</summary>
    public ReceivePageResult ReceivePage(OrderFilter filter)
    {
        var matching = ReceiveOrders
            .Where(r => filter.Matches(r))
            .Select(r => r.Order)
            .OrderByDescending(o => o.Priority)
            .ThenBy(o => o.RequestNo, StringComparer.Ordinal)
            .ToList();
        var (items, page, totalPage) = Slice(matching, filter, "RECEIVE_LIST_PAGE");
        return new ReceivePageResult { Items = items, CurrentPage = page, Total = matching.Count, TotalPage = totalPage };
    }

    /// <summary>
    /// The page: size EveryPageCount (0 or less: the config key's value, else
    /// <see cref="DefaultListPageSize"/>), CurrentPage counted from 1 and kept within 1..TotalPage
    /// (page 1 of an empty list). TotalPage = ceil(total / size).
    /// </summary>
    private (List<T> Items, int Page, int TotalPage) Slice<T>(List<T> all, OrderFilter filter, string sizeKey)
    {
        var size = filter.EveryPageCount > 0 ? filter.EveryPageCount : ConfiguredPageSize(sizeKey);
        var totalPage = (all.Count + size - 1) / size;
        var page = Math.Clamp(filter.CurrentPage, 1, Math.Max(totalPage, 1));
        return (all.Skip((page - 1) * size).Take(size).ToList(), page, totalPage);
    }

    private int ConfiguredPageSize(string key) =>
        int.TryParse(ConfigItems.FirstOrDefault(c => c.ConfigKey == key)?.ConfigValue, out var size) && size > 0
            ? size
            : DefaultListPageSize;

    // ---- one order ----

    public SeedDeliveryOrder FindDeliveryOrder(string requestNo, bool archived) =>
        string.IsNullOrEmpty(requestNo)
            ? null
            : (archived ? ArchivedDeliveryOrders : DeliveryOrders).FirstOrDefault(d =>
                string.Equals(d.Order.RequestNo, requestNo.Trim(), StringComparison.OrdinalIgnoreCase));

    public SeedReceiveOrder FindReceiveOrder(string requestNo) =>
        string.IsNullOrEmpty(requestNo)
            ? null
            : ReceiveOrders.FirstOrDefault(r =>
                string.Equals(r.Order.RequestNo, requestNo.Trim(), StringComparison.OrdinalIgnoreCase));
}

/// <summary>
/// The filter and page of a DeliveryPageRequest or ReceivePageRequest, read field by field from
/// the JSON (names case-insensitive). An absent, null or empty text field, a StationGroupId or
/// DeliveryTypeID of 0 or less, an absent or null OrderStatusId and an unreadable date match
/// anything. OrderStatusId 0 is UN_ASSIGN, not "any": the client always sends a TaskV2Status
/// value, and the unassigned lists send 0 for their unassigned orders.
/// </summary>
public sealed class OrderFilter
{
    public int? StationGroupId { get; init; }
    public int? OrderStatusId { get; init; }
    /// <summary>Inclusive, by date: the time of day is ignored (the client sends "yyyy-MM-dd 00:00:00").</summary>
    public DateTime? StartDate { get; init; }
    /// <summary>Inclusive, by date (the whole end day counts).</summary>
    public DateTime? EndDate { get; init; }
    public int? DeliveryTypeId { get; init; }
    /// <summary>RequestNo, OrderNumber, AccountNumber: the order's value contains this (any case).</summary>
    public string RequestNo { get; init; }
    public string OrderNumber { get; init; }
    public string AccountNumber { get; init; }
    /// <summary>A line's ProductCode or ProductBarcode equals this (any case).</summary>
    public string ProductCode { get; init; }
    /// <summary>A line's ProductBarcode equals this (any case; receive requests only).</summary>
    public string ProductBarcode { get; init; }
    public int EveryPageCount { get; init; }
    public int CurrentPage { get; init; }

    public static DateTime? ParseDate(string text) =>
        !string.IsNullOrWhiteSpace(text) &&
        DateTime.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var value)
            ? value.Date
            : null;

    public bool Matches(SeedDeliveryOrder order)
    {
        var o = order.Order;
        return GroupMatches(int.TryParse(o.StationGroupID, out var g) ? g : (int?)null)
               && (OrderStatusId == null || o.TaskStatusID == OrderStatusId)
               && (DeliveryTypeId is not > 0 || o.DeliveryTypeID == DeliveryTypeId)
               && DateMatches(o.OrderDate)
               && Contains(o.RequestNo, RequestNo)
               && Contains(o.OrderNumber, OrderNumber)
               && Contains(o.AccountNumber, AccountNumber)
               && (ProductCode == null || order.Items.Any(i => Same(i.ProductCode, ProductCode) || Same(i.ProductBarcode, ProductCode)));
    }

    public bool Matches(SeedReceiveOrder order)
    {
        var o = order.Order;
        return GroupMatches(o.StationGroupID)
               && (OrderStatusId == null || o.TaskStatusID == OrderStatusId)
               && DateMatches(o.CreateTime)
               && Contains(o.RequestNo, RequestNo)
               && (ProductCode == null || order.Items.Any(i => Same(i.ProductCode, ProductCode) || Same(i.ProductBarcode, ProductCode)))
               && (ProductBarcode == null || order.Items.Any(i => Same(i.ProductBarcode, ProductBarcode)));
    }

    private bool GroupMatches(int? group) => StationGroupId is not > 0 || group == StationGroupId;

    private bool DateMatches(string text)
    {
        if (StartDate == null && EndDate == null)
        {
            return true;
        }
        var date = ParseDate(text);
        return date != null && (StartDate == null || date >= StartDate) && (EndDate == null || date <= EndDate);
    }

    private static bool Contains(string value, string part) =>
        part == null || (value != null && value.Contains(part, StringComparison.OrdinalIgnoreCase));

    private static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b, StringComparison.OrdinalIgnoreCase);
}
