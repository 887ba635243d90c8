/*
 * One line of a receive order: product identity, lot, package count, status, quantity and brand
 * details. ReceiveItemMessage decodes a list of these from a RECEIVE_GET_RECEIVE_ITEM_DESC_REQUEST
 * message.
 */
using WmsCircle.DataPack;

namespace WmsCircle.DataPack.Receive;
 
public class ReceiveItem
{
    public int ReceiveItemID { get; set; }

    public int StationId { get; set; }

    public string RequestNo { get; set; }

    public string ItemTask { get; set; }

    public string LocationBarcode { get; set; }

    public string ProductBarcode { get; set; }

    public string ProductCode { get; set; }
    public string Name { get; set; }
    public string ShortName { get; set; }
    public string Sku { get; set; }

    public String LotNo { get; set; }

    public int PackageNum { get; set; }

    /// <summary>
    /// Status holds text while TaskStatusID holds the numeric task status; each binds on its own.
    /// </summary>
    public string Status { get; set; }

    public int TaskStatusID { get; set; }

    public int Quantity { get; set; }

    public string BrandName { get; set; }

    public int BrandPriority { get; set; }

    public int Size { get; set; }
    

    public String ProductSize { get; set; }

    public string ImageUrl { get; set; }

    public string UpdateTime { get; set; }

    public string CreateTime { get; set; }
}

/// <summary>
/// GetData returns null when the reply carries no data, so check the list before iterating it.
/// </summary>
public class ReceiveItemMessage : BaseMessageList<ReceiveItem>
{
    public ReceiveItemMessage() : base(MessageType.RECEIVE_GET_RECEIVE_ITEM_DESC_REQUEST)
    {
    }
}
