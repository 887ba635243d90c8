/*
 * Request that carries the counted quantity entered for a cycle-count line.
 */
namespace WmsCircle.DataPack.Cycle
{
    public class OperationCycleEnterQtyRequest
    {
        public OperationCycleEnterQtyRequest(int qty)
        {
            Qty = qty;
        }
        /// <summary>
        /// 实际数量
        /// </summary>
        public int Qty { get; set; }
    }
}
