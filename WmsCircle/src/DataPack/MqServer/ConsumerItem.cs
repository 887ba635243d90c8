/*
 * One message-queue consumer: the Tsopics topic list, client id and address, language, version and
 * a string update time.
 */
namespace WmsCircle.DataPack.MqServer
{
    public class ConsumerItem
    {
        public List<string> Tsopics { get; set; }
        public string ClientId { get; set; }
        public string ClientAddr { get; set; }
        public string Language { get; set; }
        public string Version { get; set; }
        public string UpdateTime { get; set; }
    }
}
