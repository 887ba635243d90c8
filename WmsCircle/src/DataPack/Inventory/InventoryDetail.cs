/*
 * Inventory detail for one product at a location barcode on a pod, with quantity, batch and
 * product descriptors.
 */
using System;

namespace WmsCircle.DataPack.Inventory
{
    public class InventoryDetail
    {
        public String LocationBarcode { get; set; }

        public int Quantity { get; set; }

        public String UpdateTime { get; set; }

        /// <summary>
        /// BarCode is a separate value from LocationBarcode, which holds the location.
        /// </summary>
        public String BarCode { get; set; }

        public String Batch { get; set; }

        public String ProductSku { get; set; }

        public String ProductName { get; set; }

        public String ImageUrl { get; set; }

        public String ProductCode { get; set; }

        public String ShortName { get; set; }

        public int PodId { get; set; }
    }
}
