/*
 * License details decoded from a SERVER_SYSTEM_LICENSE message, with validity dates and the list
 * of authorized APIs. RegisterItem carries a device's version, id and product.
 */
namespace WmsCircle.DataPack.System;

public class SystemLicenseItem
{
    public string companyName { get; set; }
    public string version { get; set; }
    public string systemUUID { get; set; }
    /// <summary>
    /// Dates arrive as strings, so an expiry check must parse them first.
    /// </summary>
    public string expireDate { get; set; }
    public List<string> authorizedAPIs { get; set; }
    public string licenseType { get; set; }
    public string productId { get; set; }
    public string startDate { get; set; }
}

public class RegisterItem
{
    public string version { get; set; }
    public string deviceId { get; set; }
    public string productId { get; set; }
}

public class SystemLicenseItemMessage : BaseMessageData<SystemLicenseItem>
{
    public SystemLicenseItemMessage():base(MessageType.SERVER_SYSTEM_LICENSE)
    {
        
    }
}
