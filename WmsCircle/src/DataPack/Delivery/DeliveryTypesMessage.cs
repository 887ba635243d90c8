/*
 * Message whose list holds delivery types, tagged with the type request.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    public class DeliveryTypesMessage : BaseMessageList<DeliveryType>
    {
        public DeliveryTypesMessage() : base(MessageType.DELIVERY_GET_TYPE) { }
    }
}
