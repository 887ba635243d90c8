/*
 * Order line for display: identifiers, product details, status text and a DeliveryReceiptStatus
 * state. Quantity, dates and id are strings, so numeric or date handling must parse them first.
 */
using WmsCircle.DataPack.Delivery;

namespace WmsCircle.Entity;

public class OrderItem
{
    public string Id { get; set; }
    public string RequestNo { get; set; }
    public string Barcode { get; set; }
    public string ProductCode { get; set; }
    public string Name { get; set; }
    public string Sku { get; set; }
    public string Status { get; set; }
    
    public string ImageUrl { get; set; }

    public string Quantity { get; set; } 
    
    public string UpdateTime { get; set; } 
    
    public string OrderStatus { get; set; }

    public string Label { get; set; }

    public string RequestDate { get; set; }

    public string Description { get; set; }

    public DeliveryReceiptStatus BizState { get; set; }
}
