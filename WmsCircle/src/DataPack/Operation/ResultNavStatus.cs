/*
 * Navigation result: a status code and a message.
 */
namespace WmsCircle.DataPack.Operation
{
    public class ResultNavStatus
    {
        public int Status { get; set; }
        public String Message { get; set; }
    }
}
