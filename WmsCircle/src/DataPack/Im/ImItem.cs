/*
 * One message entry: id, serial number, sender, text, a string timestamp, a new flag, station
 * group and status.
 */
namespace WmsCircle.DataPack.Im
{
    public class ImItem
    {
        public String Uuid { get; set; }

        public int SerialNumber { get; set; }

        public String Sender { get; set; }

        public String Info { get; set; }

        public String DateTime { get; set; }

        public bool IsNew { get; set; }

        public String StationGroupId { get; set; }

        public String Status { get; set; }
    }
}
