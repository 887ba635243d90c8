// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Start-up chain: device role, device activation, licence, heartbeat, MQ status, configuration.

using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Login;
using WmsCircle.DataPack.System;
using WmsServerStandIn.Protocol;

namespace WmsServerStandIn.Handlers;

public sealed partial class StandInHandlers
{
    /// <summary>
    /// USER_DEVICE_START (DeviceStartRequest): the device's DeviceRole from the state. A device the
    /// seed does not list is inactive (IsActive 0), so a first start shows the activation page.
    /// Activation is not a licence check. StationClient is null unless the seed sets it, so the
    /// client skips its version comparison.
    /// </summary>
    [Handles(MessageType.USER_DEVICE_START)]
    private IEnumerable<Outgoing> DeviceStart(StationSession session, StandInRequest request)
    {
        // DeviceStartRequest has two constructors and no parameterless one, so read the fields.
        var body = request.DataAs<JObject>();
        var deviceId = ReadString(body, nameof(DeviceStartRequest.DeviceId));
        var clientIp = ReadString(body, nameof(DeviceStartRequest.ClientIp));
        if (!string.IsNullOrEmpty(deviceId))
        {
            session.DeviceId = deviceId;
            session.DeviceIp = string.IsNullOrEmpty(clientIp) ? session.RemoteIp : clientIp;
        }

        var role = State.RoleOfDevice(deviceId);
        Log.LogInformation("{Session}: device {DeviceId} starts, IsActive {IsActive}", session, deviceId, role.IsActive);
        return One(string.IsNullOrEmpty(deviceId) ? Reply.None(request, role) : Reply.Success(request, role));
    }

    /// <summary>
    /// USER_DEVICE_APPLY (DeviceApplyRequest): activates the device in the state (adding it when it
    /// is not listed) and answers its new DeviceRole.
    /// </summary>
    [Handles(MessageType.USER_DEVICE_APPLY)]
    private IEnumerable<Outgoing> DeviceApply(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<DeviceApplyRequest>();
        if (string.IsNullOrEmpty(body?.DeviceId))
        {
            Log.LogWarning("{Session}: USER_DEVICE_APPLY without a DeviceId", session);
            return One(Reply.None(request, State.RoleOfDevice(null)));
        }

        session.DeviceId = body.DeviceId;
        session.DeviceIp = string.IsNullOrEmpty(body.ClientIp) ? session.RemoteIp : body.ClientIp;
        var role = State.ActivateDevice(body.DeviceId);
        Log.LogInformation("{Session}: device {DeviceId} activated", session, body.DeviceId);
        return One(Reply.Success(request, role));
    }

    /// <summary>
    /// SERVER_SYSTEM_LICENSE: THE LICENCE STAYS IN FORCE. This stand-in refuses every licence
    /// request, always: the answer is a SystemLicenseItem with no expireDate (null), which the
    /// client treats as expired and shows the licence page. No key, setting, date, seed entry or
    /// flag passes it, and none may be added: the expiry date is not read from the state at all.
    /// </summary>
    [Handles(MessageType.SERVER_SYSTEM_LICENSE)]
    private IEnumerable<Outgoing> SystemLicense(StationSession session, StandInRequest request)
    {
        var refused = new SystemLicenseItem
        {
            companyName = State.Server.CompanyName,
            version = State.Server.Version,
            systemUUID = State.Server.SystemUUID,
            productId = State.Server.ProductId,
            licenseType = "NONE",
            authorizedAPIs = new List<string>(),
            startDate = null,
            expireDate = null
        };
        Log.LogInformation("{Session}: licence request refused (no expireDate)", session);
        return One(Reply.None(request, refused));
    }

    /// <summary>
    /// HEARTBEAT (HeartStatus {CurrentMenuType, StationGroupId, PickListType}): a plain Heartbeat
    /// from the state: the time of day now (HH:mm:ss, as the status tabs show it), the station
    /// group's pause/order/maintenance state, no robot errors, and the connected sessions at that
    /// group. It neither grants nor revokes anything.
    /// </summary>
    [Handles(MessageType.HEARTBEAT)]
    private IEnumerable<Outgoing> Heartbeat(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<HeartStatus>();
        if (int.TryParse(body?.StationGroupId, out var groupId))
        {
            session.StationGroupId = groupId;
        }
        if (body?.CurrentMenuType != null)
        {
            session.CurrentMenuType = body.CurrentMenuType;
        }
        session.LastHeartbeat = DateTime.Now;

        var groupState = State.StateOfStationGroup(session.StationGroupId);
        var heartbeat = new Heartbeat
        {
            CurrentTime = DateTime.Now.ToString("HH:mm:ss"),
            TaskType = groupState.TaskType,
            PauseStatus = groupState.PauseStatus,
            OrderStatus = groupState.OrderStatus,
            Maintenance = groupState.Maintenance,
            IsOperationRunning = groupState.IsOperationRunning,
            ErrStatus = new List<RobotStatus>(),
            WatchItems = State.Sessions
                .Where(s => s.IsOpen && s.StationGroupId == session.StationGroupId)
                .Select(s => new WatchItem
                {
                    DeviceId = s.DeviceId ?? s.SessionId,
                    DeviceIp = s.DeviceIp ?? s.RemoteIp,
                    LoginTime = (s.LoginTime ?? s.ConnectedAt).ToString("yyyy-MM-dd HH:mm:ss")
                })
                .ToList()
        };
        Log.LogDebug("{Session}: heartbeat, group {Group}", session, session.StationGroupId);
        return One(Reply.Success(request, heartbeat));
    }

    /// <summary>MQ_SERVER_STATUS: the MqConsumerStatus from the state (two consumers by default: no warning).</summary>
    [Handles(MessageType.MQ_SERVER_STATUS)]
    private IEnumerable<Outgoing> MqServerStatus(StationSession session, StandInRequest request) =>
        One(Reply.Success(request, State.MqConsumerStatus));

    /// <summary>SERVER_GET_CONFIG_REQUEST: the configuration table (List&lt;ConfigItem&gt;).</summary>
    [Handles(MessageType.SERVER_GET_CONFIG_REQUEST)]
    private IEnumerable<Outgoing> GetConfig(StationSession session, StandInRequest request) =>
        One(Reply.Success(request, State.ConfigItems));

    private static string ReadString(JObject body, string name)
    {
        var token = body?.GetValue(name, StringComparison.OrdinalIgnoreCase);
        return token == null || token.Type == JTokenType.Null ? null : token.ToString();
    }
}
