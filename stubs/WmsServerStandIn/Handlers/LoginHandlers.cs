// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Logins: USER_LOGIN (with the "account already online" check), RE_LOGIN, LOGOUT.

using Microsoft.Extensions.Logging;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Login;
using WmsCircle.Enums;
using WmsServerStandIn.Protocol;

namespace WmsServerStandIn.Handlers;

public sealed partial class StandInHandlers
{
    /// <summary>Result text of a successful login.</summary>
    public const string LoginSuccess = "LOGIN_SUCCESS";

    /// <summary>
    /// USER_LOGIN (LoginRequest): user name + password, or card, checked against the state.
    /// <list type="bullet">
    /// <item>Wrong: result "NONE", LoginResult with ResultCode 0 and a failure text.</item>
    /// <item>The account is logged in on another connected session and Force != 1: result "SUCCESS",
    /// LoginResult "LOGIN_CURRENT_ACCOUNT_IS_ONLINE" / -309 with both session ids.</item>
    /// <item>Otherwise: result "SUCCESS", LoginResult "LOGIN_SUCCESS" / 1 with a new token; this
    /// session is logged in, and a forced login takes the account from the other session.</item>
    /// </list>
    /// </summary>
    [Handles(MessageType.USER_LOGIN)]
    private IEnumerable<Outgoing> UserLogin(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<LoginRequest>();
        var user = State.Authenticate(body);
        if (user == null)
        {
            Log.LogInformation("{Session}: login of '{User}' refused", session, body?.UserName ?? body?.Card);
            return One(Reply.None(request, LoginFailed(session, body)));
        }

        var other = State.OtherLiveLogin(user, session);
        if (other != null && body.Force != 1)
        {
            Log.LogInformation("{Session}: '{User}' is already online at {Other}", session, user.UserName, other.SessionId);
            return One(Reply.Success(request, new LoginResult
            {
                Result = StationTaskStatus.LOGIN_CURRENT_ACCOUNT_IS_ONLINE.ToString(),
                ResultCode = (int)StationTaskStatus.LOGIN_CURRENT_ACCOUNT_IS_ONLINE,
                UserName = user.UserName,
                OnlineSessionId = other.SessionId,
                SelfSessionId = session.SessionId
            }));
        }

        if (other != null)
        {
            Log.LogInformation("{Session}: forced login of '{User}' takes the account from {Other}", session, user.UserName, other.SessionId);
        }
        return One(Reply.Success(request, LoginSucceeded(session, user, body)));
    }

    /// <summary>
    /// RE_LOGIN (LoginRequest, the stored request the client resends after a reconnect): the same
    /// credential check, without the online check; it resumes the login on this session
    /// (ResultCode 1), taking the account from any other session.
    /// </summary>
    [Handles(MessageType.RE_LOGIN)]
    private IEnumerable<Outgoing> ReLogin(StationSession session, StandInRequest request)
    {
        var body = request.DataAs<LoginRequest>();
        var user = State.Authenticate(body);
        if (user == null)
        {
            Log.LogInformation("{Session}: re-login of '{User}' refused", session, body?.UserName ?? body?.Card);
            return One(Reply.None(request, LoginFailed(session, body)));
        }
        return One(Reply.Success(request, LoginSucceeded(session, user, body)));
    }

    /// <summary>LOGOUT: ends this session's login; answers SUCCESS.</summary>
    [Handles(MessageType.LOGOUT)]
    private IEnumerable<Outgoing> Logout(StationSession session, StandInRequest request)
    {
        var user = session.User;
        session.EndLogin();
        Log.LogInformation("{Session}: logged out{User}", session, user != null ? " " + user.UserName : "");
        return One(Reply.Success(request, new LoginResult
        {
            Result = "LOGOUT_SUCCESS",
            ResultCode = 1,
            UserId = user?.UserId ?? 0,
            UserName = user?.UserName,
            SelfSessionId = session.SessionId
        }));
    }

    private LoginResult LoginSucceeded(StationSession session, SeedUser user, LoginRequest body)
    {
        var token = State.Login(session, user);
        if (body.StationGroupId > 0)
        {
            session.StationGroupId = body.StationGroupId;
        }
        if (!string.IsNullOrEmpty(body.DeviceId))
        {
            session.DeviceId ??= body.DeviceId;
        }
        var role = State.RoleOf(user);
        Log.LogInformation("{Session}: logged in", session);
        return new LoginResult
        {
            Token = token,
            Result = LoginSuccess,
            ResultCode = 1,
            UserId = user.UserId,
            UserName = user.UserName,
            RoleName = role?.RoleName,
            RoleGroupId = user.RoleGroupId,
            UserNick = user.UserNick,
            SelfSessionId = session.SessionId
        };
    }

    private static LoginResult LoginFailed(StationSession session, LoginRequest body) => new()
    {
        Result = !string.IsNullOrEmpty(body?.Card) ? "Unknown card" : "Wrong user name or password",
        ResultCode = 0,
        UserName = body?.UserName,
        SelfSessionId = session.SessionId
    };
}
