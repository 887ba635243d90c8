/*
 * One location cell in a pod row: barcode, custom barcode, width, row index and layer.
 */
using System;

namespace WmsCircle.DataPack.Operation
{
    public class PodLocationItem
    {
        public String Barcode { get; set; }
        public String CustomBarcode { get; set; }
        public int Width { get; set; }
        public int RowIndex { get; set; }
        public int Layer { get; set; }
    }
}
