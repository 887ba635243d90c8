// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Lists for the logged-in user: role menus, station groups, task statuses, default print templates.

using WmsCircle.DataPack;
using WmsServerStandIn.Protocol;

namespace WmsServerStandIn.Handlers;

public sealed partial class StandInHandlers
{
    /// <summary>USER_ROLE_MENU: the menus of the user's role (MenuResult: List&lt;Menu&gt;, sub-menus included).</summary>
    [Handles(MessageType.USER_ROLE_MENU)]
    private IEnumerable<Outgoing> RoleMenus(StationSession session, StandInRequest request) =>
        One(ForLoggedIn(session, request, () => State.MenusOf(session.User)));

    /// <summary>USER_ROLE_STATION_GROUP: the user's station groups (StationGroupResult: List&lt;StationGroup&gt;).</summary>
    [Handles(MessageType.USER_ROLE_STATION_GROUP)]
    private IEnumerable<Outgoing> RoleStationGroups(StationSession session, StandInRequest request) =>
        One(ForLoggedIn(session, request, () => State.StationGroupsOf(session.User)));

    /// <summary>SERVER_USER_TASK_STATUS_LIST: every task status (TaskStatusResult: List&lt;TaskStatus&gt;).</summary>
    [Handles(MessageType.SERVER_USER_TASK_STATUS_LIST)]
    private IEnumerable<Outgoing> TaskStatuses(StationSession session, StandInRequest request) =>
        One(ForLoggedIn(session, request, () => State.TaskStatuses));

    /// <summary>
    /// SERVER_USER_TASK_TYPE_DEFAULT_PRINT_TEMPLATE_LIST: the default template of each task type
    /// (TaskTypeDefaultPrintTemplateMessage: List&lt;TaskTypeDefaultPrintTemplate&gt;).
    /// </summary>
    [Handles(MessageType.SERVER_USER_TASK_TYPE_DEFAULT_PRINT_TEMPLATE_LIST)]
    private IEnumerable<Outgoing> DefaultPrintTemplates(StationSession session, StandInRequest request) =>
        One(ForLoggedIn(session, request, () => State.DefaultPrintTemplates()));

    /// <summary>The list for a logged-in session; result "NONE" with an empty list otherwise.</summary>
    private static Outgoing ForLoggedIn<T>(StationSession session, StandInRequest request, Func<List<T>> list) =>
        session.IsLoggedIn
            ? Reply.Success(request, list())
            : Reply.None(request, new List<T>());
}
