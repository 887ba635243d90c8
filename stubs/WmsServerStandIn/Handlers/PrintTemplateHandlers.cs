// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Label templates: list, add, update and delete the templates of a task type, and set the default
// template of a type. Every reply carries the type's templates as they stand after the change.

using Newtonsoft.Json.Linq;
using WmsCircle.DataPack;
using WmsCircle.DataPack.System;
using WmsServerStandIn.Protocol;

namespace WmsServerStandIn.Handlers;

public sealed partial class StandInHandlers
{
    /// <summary>WMS_PRINT_TEMPLATE_GET (the task type as text): PrintTemplateResult of that type.</summary>
    [Handles(MessageType.WMS_PRINT_TEMPLATE_GET)]
    private IEnumerable<Outgoing> PrintTemplateGet(StationSession session, StandInRequest request) =>
        TemplatesReply(session, request, request.Data?.Type == JTokenType.String ? request.Data.ToString() : ReadText(request, "TaskType"));

    /// <summary>WMS_PRINT_TEMPLATE_ADD (PrintTemplateItem): stores it under a new id.</summary>
    [Handles(MessageType.WMS_PRINT_TEMPLATE_ADD)]
    private IEnumerable<Outgoing> PrintTemplateAdd(StationSession session, StandInRequest request)
    {
        var item = request.DataAs<PrintTemplateItem>();
        if (session.IsLoggedIn && item != null && !string.IsNullOrEmpty(item.TemplateName))
        {
            item.PrintTemplateID = State.PrintTemplates.Select(t => t.PrintTemplateID).DefaultIfEmpty(0).Max() + 1;
            item.UpdateTime = StandInState.Now();
            State.PrintTemplates.Add(item);
        }
        return TemplatesReply(session, request, item?.Type, item?.PrintTemplateID > 0);
    }

    /// <summary>WMS_PRINT_TEMPLATE_UPDATE (PrintTemplateItem): replaces the name and components of that id.</summary>
    [Handles(MessageType.WMS_PRINT_TEMPLATE_UPDATE)]
    private IEnumerable<Outgoing> PrintTemplateUpdate(StationSession session, StandInRequest request)
    {
        var item = request.DataAs<PrintTemplateItem>();
        var stored = State.PrintTemplates.FirstOrDefault(t => t.PrintTemplateID == item?.PrintTemplateID);
        if (session.IsLoggedIn && stored != null)
        {
            stored.TemplateName = item.TemplateName;
            stored.PrintTemplate = item.PrintTemplate;
            stored.UpdateTime = StandInState.Now();
        }
        return TemplatesReply(session, request, stored?.Type ?? item?.Type, stored != null);
    }

    /// <summary>WMS_PRINT_TEMPLATE_DELETE (PrintTemplateItem): removes that id and any default that named it.</summary>
    [Handles(MessageType.WMS_PRINT_TEMPLATE_DELETE)]
    private IEnumerable<Outgoing> PrintTemplateDelete(StationSession session, StandInRequest request)
    {
        var item = request.DataAs<PrintTemplateItem>();
        var stored = State.PrintTemplates.FirstOrDefault(t => t.PrintTemplateID == item?.PrintTemplateID);
        if (session.IsLoggedIn && stored != null)
        {
            State.PrintTemplates.Remove(stored);
            State.TaskTypeDefaultPrintTemplates.RemoveAll(d => d.PrintTemplateID == stored.PrintTemplateID);
        }
        return TemplatesReply(session, request, stored?.Type ?? item?.Type, stored != null);
    }

    /// <summary>
    /// DELIVERY_PRINT_TEMPLATE_SET_DEFAULT (TaskTypePrintTemplateDefaultRequest {TaskType, PrintTemplateId}):
    /// the template becomes the default of its type.
    /// </summary>
    [Handles(MessageType.DELIVERY_PRINT_TEMPLATE_SET_DEFAULT)]
    private IEnumerable<Outgoing> PrintTemplateSetDefault(StationSession session, StandInRequest request)
    {
        var taskType = ReadText(request, "TaskType");
        var id = ReadInt(request.DataAs<JObject>(), "PrintTemplateId");
        var template = State.PrintTemplates.FirstOrDefault(t => t.PrintTemplateID == id && t.Type == taskType);
        if (session.IsLoggedIn && template != null)
        {
            var current = State.TaskTypeDefaultPrintTemplates.FirstOrDefault(d => d.TaskType == taskType);
            if (current == null)
            {
                current = new TaskTypeDefaultPrintTemplate { TaskType = taskType };
                State.TaskTypeDefaultPrintTemplates.Add(current);
            }
            current.PrintTemplateID = template.PrintTemplateID;
            current.UpdateTime = StandInState.Now();
        }
        return TemplatesReply(session, request, taskType, template != null);
    }

    private IEnumerable<Outgoing> TemplatesReply(StationSession session, StandInRequest request, string taskType, bool done = true)
    {
        var result = new PrintTemplateResult
        {
            TaskType = taskType,
            PrintTemplateList = State.PrintTemplates.Where(t => t.Type == taskType).OrderBy(t => t.PrintTemplateID).ToList(),
            DefaultPrintTemplateId = State.TaskTypeDefaultPrintTemplates.FirstOrDefault(d => d.TaskType == taskType)?.PrintTemplateID ?? 0
        };
        return One(session.IsLoggedIn && done ? Reply.Success(request, result) : Reply.None(request, result));
    }

    private static string ReadText(StandInRequest request, string name) =>
        request.DataAs<JObject>()?.GetValue(name, StringComparison.OrdinalIgnoreCase)?.ToString();
}
