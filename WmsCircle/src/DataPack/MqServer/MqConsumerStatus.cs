/*
 * Queue server consumer list plus a string warning code.
 */
namespace WmsCircle.DataPack.MqServer
{
    public class MqConsumerStatus
    {
        public List<ConsumerItem> ConsumerItems { get; set; }
        public string WarningCode { get; set; }
    }
}
