/*
 * One page of VReceive rows built on ListPage, decoded from a RECEIVE_GET_RECEIVE_LIST_REQUEST
 * message.
 */
using WmsCircle.DataPack.Base;

namespace WmsCircle.DataPack.Receive
{
    public class ReceivePageResult : ListPage<VReceive>
    {
    }
    
    public class ReceivePageResultMessage : BaseMessageData<ReceivePageResult>
    {
        public ReceivePageResultMessage():base(MessageType.RECEIVE_GET_RECEIVE_LIST_REQUEST)
        {
            
        }
    }
}
