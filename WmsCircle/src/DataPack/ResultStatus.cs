/*
 * Receive status of a message; SUCCESS is 0, the default value.
 */
namespace WmsCircle.DataPack
{
    /**
     * 消息接收 的状态
     */
    public enum ResultStatus
    {
        SUCCESS=0,
        NONE=1
    }
}
