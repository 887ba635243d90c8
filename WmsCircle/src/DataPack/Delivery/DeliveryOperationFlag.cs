/*
 * Flag that carries whether a picking operation is running, set through the constructor.
 */
namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 当前拣选状态
    /// </summary>
    public class DeliveryOperationFlag
    {
        public bool IsOperation;

        public DeliveryOperationFlag(bool isOperation)
        {
            IsOperation = isOperation;
        }
    }
}
