/*
 * Delivery type with id, name and update time.
 */
namespace WmsCircle.DataPack.Delivery
{
    public class DeliveryType
    {
        public int DeliveryTypeID
        {
            get; set;
        }
        public string DeliveryTypeName { get; set; }
        public string UpdateTime { get; set; }


        /// <summary>
        /// Returns DeliveryTypeName, which is null when no name was set.
        /// </summary>
        public override string ToString()
        {
            return DeliveryTypeName;
        }
    }
}
