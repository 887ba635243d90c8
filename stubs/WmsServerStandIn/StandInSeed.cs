// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Seed-only records: what the stand-in keeps about users, roles and station group state. Every
// other seed list uses the WmsCircle class the client reads (DeviceRole, StationGroup, Menu, ...).

using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Receive;
using WmsCircle.DataPack.System;

namespace WmsServerStandIn;

/// <summary>An account that can log in, by user name + password or by card.</summary>
public sealed class SeedUser
{
    public int UserId { get; set; }
    public string UserName { get; set; }
    public string PassWord { get; set; }
    /// <summary>Card number for card login; null or empty: no card.</summary>
    public string Card { get; set; }
    public string UserNick { get; set; }
    /// <summary>The role (<see cref="SeedRole.RoleGroupId"/>); gives RoleName and the menus.</summary>
    public int RoleGroupId { get; set; }
    /// <summary>Station groups (<c>StationGroupID</c>) this user may work at.</summary>
    public List<int> StationGroupIds { get; set; } = new();
}

/// <summary>A role: its name and the top-level menus (<c>Menu.MenuID</c>) it gets, with their sub-menus.</summary>
public sealed class SeedRole
{
    public int RoleGroupId { get; set; }
    public string RoleName { get; set; }
    public List<int> MenuIds { get; set; } = new();
}

/// <summary>
/// The operation state of one station group, as the heartbeat reports it. A group without an
/// entry is idle (0, 0, false) with its work type as TaskType.
/// </summary>
public sealed class StationGroupState
{
    public int StationGroupId { get; set; }
    /// <summary>Task type name (an OrderType name, e.g. "DELIVERY"); null: from the group's WorkTypeID.</summary>
    public string TaskType { get; set; }
    public int PauseStatus { get; set; }
    public int OrderStatus { get; set; }
    public bool Maintenance { get; set; }
    public bool IsOperationRunning { get; set; }
}

/// <summary>What the stand-in says about itself (licence and version payloads).</summary>
public sealed class ServerInfo
{
    public string CompanyName { get; set; } = "WMS server stand-in";
    public string SystemUUID { get; set; } = "00000000-0000-0000-0000-000000000000";
    public string ProductId { get; set; } = "WMS-STATION";
    public string Version { get; set; } = "0.0.0-standin";
    /// <summary>Sent in DeviceRole.CurrentVersion.</summary>
    public ServerCurrentVersion CurrentVersion { get; set; }
    /// <summary>Login methods a device gets (DeviceRole.LoginType) when its seed entry names none.</summary>
    public DeviceRoleLogin DefaultLoginType { get; set; }
}

/// <summary>
/// A delivery (pick) order with its lines. The order's counts (Items, Products, TotalQty), status
/// name and delivery type name are filled from its lines and the seed's lists at load.
/// </summary>
public sealed class SeedDeliveryOrder
{
    public VDelivery Order { get; set; }
    public List<DeliveryItem> Items { get; set; } = new();
}

/// <summary>
/// A receive (put-away) order with its lines. Items, Products, TotalQty and the status name are
/// filled from its lines and the task statuses at load; RealQty is as seeded.
/// </summary>
public sealed class SeedReceiveOrder
{
    public VReceive Order { get; set; }
    public List<ReceiveItem> Items { get; set; } = new();
}
