/*
 * Each LocationBoxesResult describes one location box on a pod side, with its barcodes, layer, row
 * position and dimensions. LocationBoxesResultMessage decodes a list of them from an
 * OPERATION_DELIVERY_POD_LAYOUT message through the inherited ToList.
 */
using System;
using WmsCircle.DataPack;

namespace WmsCircle.DataPack.Rack
{
    public class LocationBoxesResult
    {

        public Int32 LocationBoxID { get; set; }

        public String PodName { get; set; }

        public Int32 PodId { get; set; }

        public Int32 PodType { get; set; }

        public Int32 PodSide { get; set; }

        public String LocationBarcode { get; set; }

        public String CustomBarcode { get; set; }

        public Int32 Layer { get; set; }

        public Int32 LayerHeight { get; set; }

        public Int32 RowIndex { get; set; }

        public Int32 RowWidth { get; set; }

        public Int32 Maximum { get; set; }

        public String ColorRBG { get; set; }

        public String CreateTime { get; set; }

        public String UpdateTime { get; set; }
    }

    /// <summary>
    /// The payload is read as a JSON array, so GetData returns a list, or null when the reply
    /// carries no data.
    /// </summary>
    public class LocationBoxesResultMessage : BaseMessageList<LocationBoxesResult>
    {
        public LocationBoxesResultMessage() : base(MessageType.OPERATION_DELIVERY_POD_LAYOUT)
        {
        }
    }
}
