/*
 * Order item summary: quantity, product name, pod and status text.
 */
using System;

namespace WmsCircle.DataPack.Delivery
{
    public class OperationOrderItem
    {
        public int Qty { get; set; }

        public String ProductName { get; set; }

        public int PodId { get; set; }

        public String Status { get; set; }
    }
}
