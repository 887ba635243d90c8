/*
 * Message whose list holds station bins, tagged with the bin list message type.
 */
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.Delivery
{
    /// <summary>
    /// 需要换箱子信息的
    /// </summary>
    public class StationBinMessage : BaseMessageList<StationBin>
    {
        public StationBinMessage() : base(MessageType.OPERATION_BIN_LIST) { }
    }
}
