/*
 * Printer connection kinds; Local is 0 and the default, None is 4.
 */
namespace WmsCircle.Enums
{
    /**
     * 打印类型
     */
    public enum PrinterType
    {
        Local,Network,Middleware,Bluetooth,None
    }
}
