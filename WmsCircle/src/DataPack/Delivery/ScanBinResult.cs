/*
 * Result of a bin scan: a numeric code and a description.
 */
using System;

namespace WmsCircle.DataPack.Delivery
{
    public class ScanBinResult
    {
        public int Result { get; set; }
        public String Desc { get; set; }
    }
}
