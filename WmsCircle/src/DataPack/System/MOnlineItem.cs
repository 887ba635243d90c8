/*
 * One online session: client address, user name, device, login time and station group, all as
 * strings.
 */
namespace WmsCircle.DataPack.System;

public class MOnlineItem
{
    public string Ip { get; set; }
    
    public string UserName { get; set; }
    
    public string Device { get; set; }
    
    public string LoginTime { get; set; }
    public string StationGroupId { get; set; }
}
