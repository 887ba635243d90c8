/*
 * Default print template per task type. The list arrives in a
 * SERVER_USER_TASK_TYPE_DEFAULT_PRINT_TEMPLATE_LIST message, and
 * TaskTypePrintTemplateDefaultRequest sends a task type with the template id to use as its
 * default.
 */
namespace WmsCircle.DataPack.System;

public class TaskTypeDefaultPrintTemplate
{
    public int TaskTypeID { get; set; }
    public string TaskType { get; set; }
    public int PrintTemplateID { get; set; }
    
    /// <summary>
    /// Each row carries the template body and name as well as its id, so both travel with the
    /// default setting.
    /// </summary>
    public string PrintTemplate { get; set; }

    public string TemplateName { get; set; }

    public string UpdateTime { get; set; }
}

public class TaskTypeDefaultPrintTemplateMessage : BaseMessageList<TaskTypeDefaultPrintTemplate>
{
    public TaskTypeDefaultPrintTemplateMessage() : base(MessageType.SERVER_USER_TASK_TYPE_DEFAULT_PRINT_TEMPLATE_LIST)
    {
    }
}

public class TaskTypePrintTemplateDefaultRequest
{

    public TaskTypePrintTemplateDefaultRequest(string taskType, int printTemplateId)
    {
        TaskType = taskType;
        PrintTemplateId = printTemplateId;
    }
    public string TaskType { get; set; }
    public int PrintTemplateId { get; set; }
}
