/*
 * Task status codes that are not numbered in workflow order, with UN_ASSIGN as the zero default,
 * and tip severity levels.
 */
namespace WmsCircle
{
    public enum TaskV2Status
    {
        UN_ASSIGN = 0,
        PICKING = 7,
        CANCEL = -1,
        COMPLETE = 8,
        ASSIGN = 5,
        WAITING_IN_QUEUE = 6,
        WAITING_TO_ASSIGN = 2,

    }
    
    public enum TipType
    {
        OK=0,
        Error=1,
        Warning=2,
        Info=3
    }
}
