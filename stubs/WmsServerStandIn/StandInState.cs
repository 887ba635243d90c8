// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// The whole server state, in memory, loaded from the seed JSON. Every answer is computed from it.

using Newtonsoft.Json;
using WmsCircle.DataPack.Bot;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Login;
using WmsCircle.DataPack.MqServer;
using WmsCircle.DataPack.Operation;
using WmsCircle.DataPack.System;
using WmsCircle.DataPack.TransportMode;
using WmsCircle.Entity;
using WmsCircle.Enums;
using TaskStatus = WmsCircle.Entity.TaskStatus;

namespace WmsServerStandIn;

/// <summary>
/// The seed JSON deserialises straight into this class (property names, case-insensitive), so a
/// new seed list is a new property here. Handlers read and change the state only while holding
/// <see cref="Sync"/> (the dispatcher takes it around each handler call).
/// </summary>
public sealed partial class StandInState
{
    [JsonIgnore] public object Sync { get; } = new();

    /// <summary>The connected sessions (runtime only, never in the seed).</summary>
    [JsonIgnore] public List<StationSession> Sessions { get; } = new();

    public ServerInfo Server { get; set; } = new();
    public List<SeedUser> Users { get; set; } = new();
    public List<SeedRole> Roles { get; set; } = new();
    /// <summary>Known devices. A device not listed here is inactive (IsActive 0).</summary>
    public List<DeviceRole> Devices { get; set; } = new();
    public List<StationGroup> StationGroups { get; set; } = new();
    public List<StationGroupState> StationGroupStates { get; set; } = new();
    /// <summary>Top-level menus, each with its SubMenus.</summary>
    public List<Menu> Menus { get; set; } = new();
    public List<TaskStatus> TaskStatuses { get; set; } = new();
    public List<PrintTemplateItem> PrintTemplates { get; set; } = new();
    /// <summary>Default template per task type; PrintTemplate/TemplateName are filled from <see cref="PrintTemplates"/>.</summary>
    public List<TaskTypeDefaultPrintTemplate> TaskTypeDefaultPrintTemplates { get; set; } = new();
    /// <summary>The server configuration table (WmsConfig reads these keys).</summary>
    public List<ConfigItem> ConfigItems { get; set; } = new();
    public MqConsumerStatus MqConsumerStatus { get; set; }

    // The order screens answer from these (StandInOrders.cs, Handlers/OrderHandlers.cs).
    public List<DeliveryType> DeliveryTypes { get; set; } = new();
    /// <summary>Live delivery orders (DELIVERY_GET_DELIVERY_LIST_REQUEST).</summary>
    public List<SeedDeliveryOrder> DeliveryOrders { get; set; } = new();
    /// <summary>Archived delivery orders (GET_DELIVERY_ARCHIVE_LIST_REQUEST), kept apart from the live ones.</summary>
    public List<SeedDeliveryOrder> ArchivedDeliveryOrders { get; set; } = new();
    public List<SeedReceiveOrder> ReceiveOrders { get; set; } = new();

    // Transport mode (GET_STATIONS, TRANSPORT_MODE_STATUS, TRANSPORT_MODE_TASK) answers from these.
    /// <summary>Every station of every group.</summary>
    public List<Station> Stations { get; set; } = new();
    /// <summary>Pod layouts (PodId is a string here).</summary>
    public List<PodLayout> Pods { get; set; } = new();
    /// <summary>Where each pod stands; StationId 0: in storage, at no station.</summary>
    public List<PodStation> PodStations { get; set; } = new();
    /// <summary>The bots; TaskPodID 0: idle, else the pod of its current task.</summary>
    public List<BotTaskStatus> Bots { get; set; } = new();

    /// <summary>The seed.json copied beside the assembly.</summary>
    public static string DefaultSeedPath => Path.Combine(AppContext.BaseDirectory, "seed.json");

    public static StandInState Load(string path)
    {
        if (!File.Exists(path))
        {
            throw new FileNotFoundException($"Seed file not found: {path}", path);
        }
        return FromJson(File.ReadAllText(path));
    }

    public static StandInState FromJson(string json)
    {
        var state = JsonConvert.DeserializeObject<StandInState>(json)
                    ?? throw new InvalidDataException("The seed JSON is empty.");
        state.Normalise();
        return state;
    }

    /// <summary>Fills what the seed left out, and rejects a seed the client could not load.</summary>
    private void Normalise()
    {
        Server ??= new ServerInfo();
        Server.CurrentVersion ??= new ServerCurrentVersion
        {
            buildVersion = Server.Version, buildTime = "", commitId = "standin", commitTime = ""
        };
        Server.DefaultLoginType ??= new DeviceRoleLogin { accountLogin = true, barCodeLogin = true, qrCodeLogin = false };
        Users ??= new();
        foreach (var user in Users)
        {
            user.StationGroupIds ??= new();
        }
        Roles ??= new();
        foreach (var role in Roles)
        {
            role.MenuIds ??= new();
        }
        Devices ??= new();
        StationGroups ??= new();
        StationGroupStates ??= new();
        Menus ??= new();
        // The client walks SubMenus without a null check.
        foreach (var menu in Menus)
        {
            NormaliseMenu(menu);
        }
        TaskStatuses ??= new();
        PrintTemplates ??= new();
        TaskTypeDefaultPrintTemplates ??= new();
        ConfigItems ??= new();
        // WmsConfig.LoadConfig adds every key to a dictionary: a null or repeated key throws there.
        var keys = new HashSet<string>();
        foreach (var item in ConfigItems)
        {
            if (string.IsNullOrEmpty(item.ConfigKey) || !keys.Add(item.ConfigKey))
            {
                throw new InvalidDataException($"Seed config item {item.Id}: ConfigKey '{item.ConfigKey}' is empty or repeated.");
            }
        }
        // Two consumers: the client shows no MQ warning.
        MqConsumerStatus ??= new MqConsumerStatus
        {
            WarningCode = "0",
            ConsumerItems = new List<ConsumerItem>
            {
                new() { ClientId = "standin-consumer-1", ClientAddr = "127.0.0.1", Tsopics = new() { "wms-station" } },
                new() { ClientId = "standin-consumer-2", ClientAddr = "127.0.0.1", Tsopics = new() { "wms-operation" } }
            }
        };
        MqConsumerStatus.ConsumerItems ??= new();
        DeliveryTypes ??= new();
        DeliveryOrders ??= new();
        ArchivedDeliveryOrders ??= new();
        ReceiveOrders ??= new();
        NormaliseOrders();
        Stations ??= new();
        Pods ??= new();
        PodStations ??= new();
        Bots ??= new();
    }

    private static void NormaliseMenu(Menu menu)
    {
        menu.SubMenus ??= new();
        foreach (var sub in menu.SubMenus)
        {
            NormaliseMenu(sub);
        }
    }

    public static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

    // ---- users and logins ----

    /// <summary>
    /// The user the request names: by card when it carries one, else by user name (any case)
    /// and password (exact). Null when nothing matches.
    /// </summary>
    public SeedUser Authenticate(LoginRequest request)
    {
        if (request == null)
        {
            return null;
        }
        if (!string.IsNullOrEmpty(request.Card))
        {
            return Users.FirstOrDefault(u => !string.IsNullOrEmpty(u.Card) && u.Card == request.Card);
        }
        if (string.IsNullOrEmpty(request.UserName) || request.PassWord == null)
        {
            return null;
        }
        return Users.FirstOrDefault(u =>
            string.Equals(u.UserName, request.UserName, StringComparison.OrdinalIgnoreCase) &&
            u.PassWord == request.PassWord);
    }

    public SeedRole RoleOf(SeedUser user) => Roles.FirstOrDefault(r => r.RoleGroupId == user.RoleGroupId);

    /// <summary>
    /// A live login of <paramref name="user"/> in another connection. A connection that gives the
    /// same session value as <paramref name="self"/> is the same station reconnecting, not another.
    /// </summary>
    public StationSession OtherLiveLogin(SeedUser user, StationSession self) =>
        Sessions.FirstOrDefault(s => s != self && s.IsOpen && s.User?.UserId == user.UserId && s.SessionId != self.SessionId);

    /// <summary>Logs <paramref name="user"/> in on <paramref name="session"/>, ending its login anywhere else.</summary>
    public string Login(StationSession session, SeedUser user)
    {
        foreach (var other in Sessions.Where(s => s != session && s.User?.UserId == user.UserId))
        {
            other.EndLogin();
        }
        var token = Guid.NewGuid().ToString();
        session.BeginLogin(user, token);
        return token;
    }

    public List<Menu> MenusOf(SeedUser user)
    {
        var ids = RoleOf(user)?.MenuIds ?? new List<int>();
        return Menus.Where(m => ids.Contains(m.MenuID)).OrderBy(m => m.MenuSort).ToList();
    }

    public List<StationGroup> StationGroupsOf(SeedUser user) =>
        StationGroups.Where(g => user.StationGroupIds.Contains(g.StationGroupID)).ToList();

    // ---- devices ----

    public DeviceRole FindDevice(string deviceId) =>
        string.IsNullOrEmpty(deviceId) ? null : Devices.FirstOrDefault(d => d.DeviceId == deviceId);

    /// <summary>The role to answer for <paramref name="deviceId"/>: as listed, or inactive when unlisted.</summary>
    public DeviceRole RoleOfDevice(string deviceId)
    {
        var device = FindDevice(deviceId);
        return new DeviceRole
        {
            DeviceId = deviceId,
            IsActive = device?.IsActive ?? 0,
            LoginType = device?.LoginType ?? Server.DefaultLoginType,
            UpdateTime = device?.UpdateTime,
            // Null makes the client skip its version comparison.
            StationClient = device?.StationClient,
            CurrentVersion = device?.CurrentVersion ?? Server.CurrentVersion
        };
    }

    /// <summary>Activates the device, adding it when it is not listed.</summary>
    public DeviceRole ActivateDevice(string deviceId)
    {
        var device = FindDevice(deviceId);
        if (device == null)
        {
            device = new DeviceRole { DeviceId = deviceId };
            Devices.Add(device);
        }
        device.IsActive = 1;
        device.UpdateTime = Now();
        return RoleOfDevice(deviceId);
    }

    // ---- station groups ----

    public StationGroup FindStationGroup(int id) => StationGroups.FirstOrDefault(g => g.StationGroupID == id);

    /// <summary>The group's operation state; an idle default when the seed lists none.</summary>
    public StationGroupState StateOfStationGroup(int id)
    {
        var state = StationGroupStates.FirstOrDefault(s => s.StationGroupId == id);
        if (state != null)
        {
            return state;
        }
        var group = FindStationGroup(id);
        return new StationGroupState
        {
            StationGroupId = id,
            TaskType = group != null && Enum.IsDefined(typeof(OrderType), group.WorkTypeID)
                ? ((OrderType)group.WorkTypeID).ToString()
                : null
        };
    }

    // ---- transport mode ----

    public Station FindStation(int id) => Stations.FirstOrDefault(s => s.StationID == id);

    public BotTaskStatus FindBot(int id) => Bots.FirstOrDefault(b => b.BotId == id);

    /// <summary>A pod is known when it has a position (PodStations) or a layout (Pods).</summary>
    public bool PodExists(int podId) =>
        PodStations.Any(p => p.PodId == podId) ||
        Pods.Any(p => int.TryParse(p.PodId, out var id) && id == podId);

    /// <summary>The bot whose current task moves <paramref name="podId"/>, or null.</summary>
    public BotTaskStatus BotMoving(int podId) => Bots.FirstOrDefault(b => b.TaskPodID > 0 && b.TaskPodID == podId);

    /// <summary>
    /// The transport-mode snapshot of one station group: the pods standing at the group's stations,
    /// every bot (bots belong to no group), and the group's maintenance flag.
    /// </summary>
    public TransportModeStationStatus TransportStatusOf(int stationGroupId)
    {
        var stationIds = Stations.Where(s => s.StationGroupId == stationGroupId).Select(s => s.StationID).ToHashSet();
        return new TransportModeStationStatus
        {
            StationGroupId = stationGroupId.ToString(),
            PodList = PodStations.Where(p => stationIds.Contains(p.StationId)).OrderBy(p => p.PodId).ToList(),
            BotTaskStatus = Bots.OrderBy(b => b.BotId).ToList(),
            Maintenance = StateOfStationGroup(stationGroupId).Maintenance,
            UpdateTime = Now()
        };
    }

    /// <summary>
    /// Why <paramref name="order"/> cannot be taken, or null when it can: the pod, station and bot
    /// must exist, the bot must be idle and usable, and the pod must not be moving already.
    /// </summary>
    public string RefuseTransport(TransportOrderTordatra order)
    {
        if (order == null)
        {
            return "No transport order";
        }
        if (!PodExists(order.PodId))
        {
            return $"Pod {order.PodId} does not exist";
        }
        if (FindStation(order.StationId) == null)
        {
            return $"Station {order.StationId} does not exist";
        }
        var bot = FindBot(order.BotId);
        if (bot == null)
        {
            return $"Bot {order.BotId} does not exist";
        }
        if (bot.TaskPodID > 0)
        {
            return $"Bot {bot.BotId} is busy with pod {bot.TaskPodID}";
        }
        if (bot.IsDisabled || bot.IsShutdown)
        {
            return $"Bot {bot.BotId} is {(bot.IsDisabled ? "disabled" : "shut down")}";
        }
        var moving = BotMoving(order.PodId);
        if (moving != null)
        {
            return $"Pod {order.PodId} is already being moved by bot {moving.BotId}";
        }
        return null;
    }

    /// <summary>
    /// Gives the bot the task of taking the pod to the station (call after <see cref="RefuseTransport"/>
    /// found nothing). The stand-in moves no robot: the bot stays busy with this pod from now on.
    /// </summary>
    public BotTaskStatus StartTransport(TransportOrderTordatra order)
    {
        var bot = FindBot(order.BotId);
        var station = FindStation(order.StationId);
        bot.TaskId = Bots.Select(b => b.TaskId).DefaultIfEmpty(0).Max() + 1;
        bot.TaskPodID = order.PodId;
        bot.TaskStationId = station.StationID;
        bot.TaskDestX = station.X_Cord;
        bot.TaskDestY = station.Y_Cord;
        bot.TaskStatus = 1;
        bot.IsWaitingForStation = false;
        bot.Time = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        station.CurrentNumOfIncomingBots++;
        return bot;
    }

    // ---- print templates ----

    /// <summary>The default template of each task type, with the template's name and body joined in.</summary>
    public List<TaskTypeDefaultPrintTemplate> DefaultPrintTemplates() =>
        TaskTypeDefaultPrintTemplates.Select(d =>
        {
            var template = PrintTemplates.FirstOrDefault(t => t.PrintTemplateID == d.PrintTemplateID);
            return new TaskTypeDefaultPrintTemplate
            {
                TaskTypeID = d.TaskTypeID,
                TaskType = d.TaskType,
                PrintTemplateID = d.PrintTemplateID,
                PrintTemplate = template?.PrintTemplate ?? d.PrintTemplate,
                TemplateName = template?.TemplateName ?? d.TemplateName,
                UpdateTime = d.UpdateTime ?? template?.UpdateTime
            };
        }).ToList();
}
