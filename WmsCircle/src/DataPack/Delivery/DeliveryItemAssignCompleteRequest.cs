/*
 * Request that marks one pending item assignment as complete within a station group.
 */
namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 完成待处理的item级的验证
    /// </summary>
    public class DeliveryItemAssignCompleteRequest
    {
        /// <summary>
        /// The argument order is item assignment id first, then group id, the reverse of the
        /// property order.
        /// </summary>
        public DeliveryItemAssignCompleteRequest(int itemAssignId, int stationGroupId)
        {
            StationGroupId = stationGroupId;
            DeliveryItemAssignId = itemAssignId;
        }
        public int StationGroupId { get; set; }
        /// <summary>
        /// 拣选单Id,具体是 待处理拣选单的Id
        /// </summary>
        public int DeliveryItemAssignId { get; set; }
    }
}
