/*
 * Request body that carries only a request number.
 */
namespace WmsCircle.DataPack.Base
{
    public class BaseRequestNO
    {
        public BaseRequestNO(string requestNo)
        {
            RequestNo = requestNo;
        }

        public String RequestNo { get; set; }
    }
}
