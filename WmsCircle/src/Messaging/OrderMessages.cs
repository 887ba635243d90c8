using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Receive;
using WmsCircle.Enums;

namespace WmsCircle.Messaging;

/// <summary>
/// Search request from a drawer to the delivery list shown in the host with the same id.
/// </summary>
public class DeliveryPageSearch : BaseMessage
{
    public DeliveryPageRequest RequestPage { get; }
    public string HostId { get; }

    public DeliveryPageSearch(DeliveryPageRequest requestPage, string hostId)
    {
        RequestPage = requestPage;
        HostId = hostId;
    }
}

/// <summary>
/// Search request from a drawer to the receive list shown in the host with the same id.
/// </summary>
public class ReceivePageSearch : BaseMessage
{
    public ReceivePageRequest RequestPage { get; }
    public string HostId { get; }

    public ReceivePageSearch(ReceivePageRequest requestPage, string hostId)
    {
        RequestPage = requestPage;
        HostId = hostId;
    }
}

/// <summary>
/// Selects a tab of the delivery list.
/// </summary>
public class DeliveryListSelectIndex : BaseMessage
{
    public int SelectIndex { get; }

    public DeliveryListSelectIndex(int selectIndex)
    {
        SelectIndex = selectIndex;
    }
}

/// <summary>
/// Selects a tab of the receive list.
/// </summary>
public class ReceiveListSelectIndex : BaseMessage
{
    public int SelectIndex { get; }

    public ReceiveListSelectIndex(int selectIndex)
    {
        SelectIndex = selectIndex;
    }
}

/// <summary>
/// Selects a tab of the unassigned receive list.
/// </summary>
public class ReceiveUnAssignListSelectIndex : BaseMessage
{
    public int SelectIndex { get; }

    public ReceiveUnAssignListSelectIndex(int selectIndex)
    {
        SelectIndex = selectIndex;
    }
}

/// <summary>
/// Opens or refreshes the detail tab of one order.
/// </summary>
public class DeliveryPickingItemDesc : BaseMessage
{
    public string RequestNo { get; }
    public DeliveryArchiveType ArchiveType { get; }

    public DeliveryPickingItemDesc(string requestNo, DeliveryArchiveType archiveType)
    {
        RequestNo = requestNo;
        ArchiveType = archiveType;
    }
}
