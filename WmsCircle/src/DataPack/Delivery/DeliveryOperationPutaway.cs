/*
 * Putaway-related payload that holds a single barcode.
 */
namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 上架相关
    /// </summary>
    public class DeliveryOperationPutaway
    {
        public string Barcode { get; set; }
    }
}
