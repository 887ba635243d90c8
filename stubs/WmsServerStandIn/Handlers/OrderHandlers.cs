// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Order screens: delivery list (live and archived), receive list, the lines of one order, and the
// delivery types. Every answer is computed from the state (StandInOrders.cs).

using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Receive;
using WmsServerStandIn.Protocol;

namespace WmsServerStandIn.Handlers;

public sealed partial class StandInHandlers
{
    /// <summary>
    /// DELIVERY_GET_DELIVERY_LIST_REQUEST (DeliveryPageRequest): one page of live delivery orders
    /// (DeliveryPageResult) matching the request's filters (<see cref="OrderFilter"/>), sorted by
    /// Priority (highest first), then RequestNo. Not logged in: result "NONE" with an empty page.
    /// </summary>
    [Handles(MessageType.DELIVERY_GET_DELIVERY_LIST_REQUEST)]
    private IEnumerable<Outgoing> DeliveryList(StationSession session, StandInRequest request) =>
        One(DeliveryListReply(session, request, archived: false));

    /// <summary>GET_DELIVERY_ARCHIVE_LIST_REQUEST (DeliveryPageRequest): the same over the archived delivery orders.</summary>
    [Handles(MessageType.GET_DELIVERY_ARCHIVE_LIST_REQUEST)]
    private IEnumerable<Outgoing> ArchivedDeliveryList(StationSession session, StandInRequest request) =>
        One(DeliveryListReply(session, request, archived: true));

    /// <summary>
    /// RECEIVE_GET_RECEIVE_LIST_REQUEST (ReceivePageRequest): one page of receive orders
    /// (ReceivePageResult), filtered, sorted and paged as the delivery list.
    /// </summary>
    [Handles(MessageType.RECEIVE_GET_RECEIVE_LIST_REQUEST)]
    private IEnumerable<Outgoing> ReceiveList(StationSession session, StandInRequest request)
    {
        if (!session.IsLoggedIn)
        {
            return One(Reply.None(request, new ReceivePageResult { Items = new(), CurrentPage = 1 }));
        }
        var filter = ReadOrderFilter(request);
        var page = State.ReceivePage(filter);
        Log.LogInformation("{Session}: receive list page {Page}/{Pages}, {Count} of {Total}",
            session, page.CurrentPage, page.TotalPage, page.Items.Count, page.Total);
        return One(Reply.Success(request, page));
    }

    /// <summary>
    /// DELIVERY_GET_DELIVERY_ITEM_DESC_REQUEST (OrderRequestNo): the lines of that live delivery
    /// order (DeliveryItemMessage: List&lt;DeliveryItem&gt;). Unknown order or not logged in:
    /// result "NONE" with an empty list.
    /// </summary>
    [Handles(MessageType.DELIVERY_GET_DELIVERY_ITEM_DESC_REQUEST)]
    private IEnumerable<Outgoing> DeliveryLines(StationSession session, StandInRequest request) =>
        One(DeliveryLinesReply(session, request, archived: false));

    /// <summary>GET_ARCHIVE_DELIVERY_ITEM_DESC_REQUEST (OrderRequestNo): the lines of an archived delivery order.</summary>
    [Handles(MessageType.GET_ARCHIVE_DELIVERY_ITEM_DESC_REQUEST)]
    private IEnumerable<Outgoing> ArchivedDeliveryLines(StationSession session, StandInRequest request) =>
        One(DeliveryLinesReply(session, request, archived: true));

    /// <summary>
    /// RECEIVE_GET_RECEIVE_ITEM_DESC_REQUEST (OrderRequestNo): the lines of that receive order
    /// (ReceiveItemMessage: List&lt;ReceiveItem&gt;). Unknown order or not logged in: "NONE", empty list.
    /// </summary>
    [Handles(MessageType.RECEIVE_GET_RECEIVE_ITEM_DESC_REQUEST)]
    private IEnumerable<Outgoing> ReceiveLines(StationSession session, StandInRequest request)
    {
        var requestNo = ReadRequestNo(request);
        var order = session.IsLoggedIn ? State.FindReceiveOrder(requestNo) : null;
        if (order == null)
        {
            Log.LogInformation("{Session}: receive order '{RequestNo}' not answered ({Reason})",
                session, requestNo, session.IsLoggedIn ? "unknown" : "not logged in");
            return One(Reply.None(request, new List<ReceiveItem>()));
        }
        return One(Reply.Success(request, order.Items.ToList()));
    }

    /// <summary>DELIVERY_GET_TYPE (no payload): the delivery types (DeliveryTypesMessage: List&lt;DeliveryType&gt;).</summary>
    [Handles(MessageType.DELIVERY_GET_TYPE)]
    private IEnumerable<Outgoing> DeliveryTypes(StationSession session, StandInRequest request) =>
        One(ForLoggedIn(session, request, () => State.DeliveryTypes.ToList()));

    private Outgoing DeliveryListReply(StationSession session, StandInRequest request, bool archived)
    {
        if (!session.IsLoggedIn)
        {
            return Reply.None(request, new DeliveryPageResult { Items = new(), CurrentPage = 1 });
        }
        var page = State.DeliveryPage(ReadOrderFilter(request), archived);
        Log.LogInformation("{Session}: {Which} delivery list page {Page}/{Pages}, {Count} of {Total}",
            session, archived ? "archived" : "live", page.CurrentPage, page.TotalPage, page.Items.Count, page.Total);
        return Reply.Success(request, page);
    }

    private Outgoing DeliveryLinesReply(StationSession session, StandInRequest request, bool archived)
    {
        var requestNo = ReadRequestNo(request);
        var order = session.IsLoggedIn ? State.FindDeliveryOrder(requestNo, archived) : null;
        if (order == null)
        {
            Log.LogInformation("{Session}: {Which} delivery order '{RequestNo}' not answered ({Reason})",
                session, archived ? "archived" : "live", requestNo, session.IsLoggedIn ? "unknown" : "not logged in");
            return Reply.None(request, new List<DeliveryItem>());
        }
        return Reply.Success(request, order.Items.ToList());
    }

    /// <summary>
    /// The filter of a DeliveryPageRequest / ReceivePageRequest, read by hand so an absent
    /// OrderStatusId can mean "any status" (the client's int always sends one).
    /// </summary>
    private static OrderFilter ReadOrderFilter(StandInRequest request)
    {
        var body = request.DataAs<JObject>();
        return new OrderFilter
        {
            StationGroupId = ReadInt(body, nameof(DeliveryPageRequest.StationGroupId)),
            OrderStatusId = ReadInt(body, nameof(DeliveryPageRequest.OrderStatusId)),
            StartDate = OrderFilter.ParseDate(ReadText(body, nameof(DeliveryPageRequest.StartTime))),
            EndDate = OrderFilter.ParseDate(ReadText(body, nameof(DeliveryPageRequest.EndTime))),
            DeliveryTypeId = ReadInt(body, nameof(DeliveryPageRequest.DeliveryTypeID)),
            RequestNo = ReadText(body, nameof(DeliveryPageRequest.RequestNo)),
            OrderNumber = ReadText(body, nameof(DeliveryPageRequest.OrderNumber)),
            AccountNumber = ReadText(body, nameof(DeliveryPageRequest.AccountNumber)),
            ProductCode = ReadText(body, nameof(DeliveryPageRequest.ProductCode)),
            ProductBarcode = ReadText(body, nameof(ReceivePageRequest.ProductBarcode)),
            EveryPageCount = ReadInt(body, nameof(DeliveryPageRequest.EveryPageCount)) ?? 0,
            CurrentPage = ReadInt(body, nameof(DeliveryPageRequest.CurrentPage)) ?? 1
        };
    }

    /// <summary>OrderRequestNo {RequestNo}; a bare string body is taken as the number itself.</summary>
    private static string ReadRequestNo(StandInRequest request)
    {
        if (request.Data is JValue { Type: JTokenType.String } text)
        {
            var value = text.Value<string>()?.Trim();
            if (!string.IsNullOrEmpty(value) && value[0] != '{')
            {
                return value;
            }
        }
        return ReadText(request.DataAs<JObject>(), nameof(OrderRequestNo.RequestNo));
    }

    /// <summary>A text field, trimmed; null when absent, null or blank (ReadString keeps blanks).</summary>
    private static string ReadText(JObject body, string name)
    {
        var token = body?.GetValue(name, StringComparison.OrdinalIgnoreCase);
        if (token == null || token.Type is JTokenType.Null or JTokenType.Undefined)
        {
            return null;
        }
        var text = token.ToString().Trim();
        return text.Length == 0 ? null : text;
    }
}
