/*
 * Device registration state: DeviceRole holds the device's activity, allowed login methods, client
 * and server build. The two message classes decode it from USER_DEVICE_START and USER_DEVICE_APPLY
 * replies.
 */
using WmsCircle.DataPack;

namespace WmsCircle.DataPack.System;

public class DeviceRole
{
    public string DeviceId { get; set; }
    public int IsActive { get; set; }
    public DeviceRoleLogin LoginType { get; set; }
    public string UpdateTime { get; set; }
    public string StationClient { get; set; }
    public ServerCurrentVersion CurrentVersion { get; set; }
}

public class DeviceRoleMessage : BaseMessageData<DeviceRole>
{
    public DeviceRoleMessage():base(MessageType.USER_DEVICE_START)
    {
    }
}

public class DeviceRoleApplyResultMessage : BaseMessageData<DeviceRole>
{
    public DeviceRoleApplyResultMessage():base(MessageType.USER_DEVICE_APPLY)
    {
    }
}

/// <summary>
/// Each flag enables one login method on its own, so several can be true at once.
/// </summary>
public class DeviceRoleLogin{
    public bool accountLogin{get;set;}
    public bool barCodeLogin{get;set;}
    public bool qrCodeLogin{get;set;}
}
