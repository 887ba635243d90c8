/*
 * Holds a license's id, key, name and version as strings, stored by SystemConfig.Register.
 */
namespace WmsCircle.Config;

public class LicenseConfig
{         
    public string LicenseId { get; set; }
    
    public string LicenseKey { get; set; }
    
    public string LicenseName { get; set; }
    
    public string LicenseVersion { get; set; }
}
