/*
 * Holds the station settings: server address, port and SSL flag, station group and type, language,
 * theme and printer. SystemConfig reads StationGroupId and StationType from the registered
 * instance.
 */
using WmsCircle.Entity;

namespace WmsCircle.Config
{
    public class AppConfig
    {         
        public string ServerUrl { get; set; }
        
        public int ServerPort { get; set; }
        
        public int StationGroupId { get; set; }
        
        public string LanguageCode { get; set; }
        
        public string StationType { get; set; }
        
        public PrinterItem PrinterItem { get; set; }
        
        public string Theme { get; set; }
        
        public bool UseSsl { get; set; }
    }
}
