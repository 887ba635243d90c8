/*
 * Result that holds a single integer result code.
 */
namespace WmsCircle.DataPack.Base
{
    public class CodeIntResult
    {
        public int ResultCode { get; set; }
    }
}
