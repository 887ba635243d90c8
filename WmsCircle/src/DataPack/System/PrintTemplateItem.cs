/*
 * Print template records: each item carries its type, name and template body. PrintTemplateResult
 * groups the templates for one task type with the id of the default one, decoded from a
 * WMS_PRINT_TEMPLATE_GET message.
 */
namespace WmsCircle.DataPack.System;

public class PrintTemplateItem
{
    public int PrintTemplateID { get; set; }
    public string Type { get; set; }
    public string TemplateName { get; set; }
    public string PrintTemplate { get; set; }
    public string UpdateTime { get; set; }

    /// <summary>
    /// String conversion shows the template name, or null when the name is unset.
    /// </summary>
    public override string ToString()
    {
        return TemplateName;
    }
}

public class PrintTemplateResult
{
    public string TaskType { get; set; }
    public List<PrintTemplateItem> PrintTemplateList { get; set; }
    public int DefaultPrintTemplateId { get; set; }
}

public class PrintTemplateItemResultMessage : BaseMessageData<PrintTemplateResult>
{
    public PrintTemplateItemResultMessage():base(MessageType.WMS_PRINT_TEMPLATE_GET)
    {
        
    }
}
