using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using WmsCherry;
using WmsCircle;
using WmsCircle.DataPack;
using WmsCircle.DataPack.System;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsServer.Config;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.Pages.Setting;

namespace WmsStationUI.ViewModels.Setting;

/// <summary>
/// Backs the print template designer: lists the templates of an order type, opens one on the
/// page's canvas, and saves, deletes or makes it the type's default on the server.
/// </summary>
public partial class PrinterTemplateViewModel : ViewModelBase
{
    [ObservableProperty] private List<OrderType> _orderTypeList = Enum.GetValues<OrderType>().ToList();
    [ObservableProperty] private OrderType? _selectedOrderType;
    [ObservableProperty] private string? _printerName;
    [ObservableProperty] private bool _isPrintTestVisible;
    [ObservableProperty] private List<PrintTemplateItem> _templateList = new();
    [ObservableProperty] private PrintTemplateItem? _selectedTemplate;
    [ObservableProperty] private bool _isTemplateSelected;
    [ObservableProperty] private string? _templateName;
    [ObservableProperty] private string? _panelWidth;
    [ObservableProperty] private string? _panelHeight;
    [ObservableProperty] private string? _panelX;
    [ObservableProperty] private string? _panelY;
    [ObservableProperty] private string? _labelText;

    /// <summary>
    /// The fields a component can be bound to: PrintUtils fills a label by these property names.
    /// </summary>
    public List<string> BindFieldList { get; } =
        typeof(DeliveryOrderCompletePrintData).GetProperties().Select(p => p.Name).ToList();

    /// <summary>
    /// The template open on the canvas, its components keyed by Name.
    /// </summary>
    public PrintTemplateData PrintTemplateData { get; private set; } = NewTemplateData();

    public ICommand AddTemplateCommand { get; }
    public ICommand EditTemplateCommand { get; }
    public ICommand SetAsDefaultPrinterCommand { get; }
    public ICommand SaveTemplateCommand { get; }
    public ICommand DeleteTemplateCommand { get; }

    /// <summary>
    /// The order type the template list was asked for, as its name (the server's task type).
    /// </summary>
    private string? _taskType;

    /// <summary>
    /// Set by a save: the reloaded list reopens the saved template for editing.
    /// </summary>
    private string? _savedTemplateName;

    public PrinterTemplateViewModel()
    {
        AddTemplateCommand = new RelayCommand(AddTemplateCommand_Handler);
        EditTemplateCommand = new RelayCommand(() => Page?.SetEnableTemplateTrue());
        SetAsDefaultPrinterCommand = new RelayCommand(SetAsDefaultPrinterCommand_Handler);
        SaveTemplateCommand = new RelayCommand(SaveTemplateCommand_Handler);
        DeleteTemplateCommand = new RelayCommand(DeleteTemplateCommand_Handler);
    }

    private PrinterTemplate? Page => Control as PrinterTemplate;

    public override void OnLoaded()
    {
        base.OnLoaded();
        var printer = ConfigUtils.GetPrinterItem();
        PrinterName = printer?.PrinterName;
        IsPrintTestVisible = printer != null;
        NApp.Register<PrintTemplateItemResultMessage>(this, PrintTemplateItemResultMessage_Handler);
        // These replies carry no data the page needs; only their result is read.
        NApp.Register<PrintTemplateItemResultMessage>(this, MessageType.WMS_PRINT_TEMPLATE_ADD, TemplateChanged_Handler);
        NApp.Register<PrintTemplateItemResultMessage>(this, MessageType.WMS_PRINT_TEMPLATE_UPDATE, TemplateChanged_Handler);
        NApp.Register<PrintTemplateItemResultMessage>(this, MessageType.WMS_PRINT_TEMPLATE_DELETE, TemplateChanged_Handler);
        NApp.Register<PrintTemplateItemResultMessage>(this, MessageType.DELIVERY_PRINT_TEMPLATE_SET_DEFAULT, TemplateChanged_Handler);
        NApp.Register<TaskTypeDefaultPrintTemplateMessage>(this, TaskTypeDefaultPrintTemplateMessage_Handler);
    }

    public override void OnUnLoaded()
    {
        base.OnUnLoaded();
        NApp.UnRegister(this);
    }

    /// <summary>
    /// A new order type closes the open template and asks the server for the type's templates.
    /// </summary>
    public void ComboBoxOrderTypeList_OnSelectionChanged(string? taskType)
    {
        _taskType = taskType;
        _savedTemplateName = null;
        CloseTemplate();
        TemplateList = new List<PrintTemplateItem>();
        NApp.SendMessage(this, MessageType.WMS_PRINT_TEMPLATE_GET, taskType);
    }

    /// <summary>
    /// Makes an empty template, a 300 x 400 white label, the open one; it is sent to the server
    /// only when saved.
    /// </summary>
    public PrintTemplateData CreatePrintTemplate()
    {
        _savedTemplateName = null;
        SelectedTemplate = null;
        IsTemplateSelected = false;
        TemplateName = "";
        PrintTemplateData = NewTemplateData();
        PrintTemplateData.Type = _taskType;
        PrintTemplateData.Components.Add("Panel", new PrintTemplateComponentData
        {
            ComponentName = "Panel",
            Name = "PanelCanvas",
            Width = 300,
            Height = 400,
            Color = "#FFFFFFFF",
            FontSize = 12,
        });
        PrintTemplateData.Components.Add("PanelCherry", LabelPanel(300, 400, "#FFFFFFFF"));
        return PrintTemplateData;
    }

    /// <summary>
    /// Opens the chosen template on the canvas. It opens read-only unless it is the template just
    /// saved; Edit makes it editable.
    /// </summary>
    public void OpenTemplate(PrintTemplateItem? item)
    {
        if (item == null)
        {
            return;
        }

        var data = NewTemplateData();
        data.PrintTemplateID = item.PrintTemplateID;
        data.Type = item.Type;
        data.TemplateName = item.TemplateName;
        data.PrintTemplate = item.PrintTemplate;
        data.UpdateTime = item.UpdateTime;
        var components = string.IsNullOrEmpty(item.PrintTemplate)
            ? null
            : JsonManage.JsonToObject<List<PrintTemplateComponentData>>(item.PrintTemplate);
        foreach (var component in components ?? new List<PrintTemplateComponentData>())
        {
            // The first of two components with the same name wins, as in PrintUtils.
            if (component.Name != null && !data.Components.ContainsKey(component.Name))
            {
                data.Components.Add(component.Name, component);
            }
        }

        // The label background needs an entry of its own to be resized and coloured; a template
        // without one gets it from the "Panel" entry (the printed size).
        if (!data.Components.ContainsKey("PanelCherry"))
        {
            data.Components.TryGetValue("Panel", out var panel);
            data.Components.Add("PanelCherry", LabelPanel(panel?.Width > 0 ? panel.Width : 300,
                panel?.Height > 0 ? panel.Height : 400, panel?.Color ?? "#FFFFFFFF"));
        }

        var editing = _savedTemplateName != null && _savedTemplateName == item.TemplateName;
        _savedTemplateName = null;
        PrintTemplateData = data;
        TemplateName = item.TemplateName;
        IsTemplateSelected = true;
        Page?.LoadPrintTemplateData(data);
        if (editing)
        {
            Page?.SetEnableTemplateTrue();
        }
        else
        {
            Page?.SetEnableTemplateFalse();
        }
    }

    private void AddTemplateCommand_Handler()
    {
        Page?.CreatePrintTemplate();
        Page?.SetEnableTemplateTrue();
    }

    /// <summary>
    /// Sends the open template: a new one is added, one from the server updated. The page has
    /// already copied the canvas positions and sizes into the components.
    /// </summary>
    private void SaveTemplateCommand_Handler()
    {
        if (string.IsNullOrWhiteSpace(TemplateName) || _taskType == null)
        {
            ToastUtils.ShowWarningIsNotNull();
            return;
        }

        var item = new PrintTemplateItem
        {
            PrintTemplateID = PrintTemplateData.PrintTemplateID,
            Type = _taskType,
            TemplateName = TemplateName,
            PrintTemplate = JsonConvert.SerializeObject(PrintTemplateData.Components.Values.ToList()),
            UpdateTime = Cherry.DateTimeNow,
        };
        _savedTemplateName = item.TemplateName;
        NApp.SendMessage(this, item.PrintTemplateID > 0 ? MessageType.WMS_PRINT_TEMPLATE_UPDATE : MessageType.WMS_PRINT_TEMPLATE_ADD, item);
    }

    /// <summary>
    /// Deletes the open template on the server; a new one that was never saved is only closed.
    /// </summary>
    private void DeleteTemplateCommand_Handler()
    {
        if (PrintTemplateData.PrintTemplateID <= 0)
        {
            CloseTemplate();
            return;
        }

        _savedTemplateName = null;
        NApp.SendMessage(this, MessageType.WMS_PRINT_TEMPLATE_DELETE, new PrintTemplateItem
        {
            PrintTemplateID = PrintTemplateData.PrintTemplateID,
            Type = _taskType,
            TemplateName = PrintTemplateData.TemplateName,
        });
    }

    private void SetAsDefaultPrinterCommand_Handler()
    {
        if (SelectedTemplate == null || _taskType == null)
        {
            return;
        }

        NApp.SendMessage(this, MessageType.DELIVERY_PRINT_TEMPLATE_SET_DEFAULT,
            new TaskTypePrintTemplateDefaultRequest(_taskType, SelectedTemplate.PrintTemplateID));
    }

    /// <summary>
    /// The templates of the asked type. The open template is opened again from the new list; when
    /// it is no longer there (deleted), it is closed.
    /// </summary>
    private void PrintTemplateItemResultMessage_Handler(object sender, PrintTemplateItemResultMessage e)
    {
        var result = e.GetData();
        if (result == null || result.TaskType != _taskType)
        {
            return;
        }

        TemplateList = result.PrintTemplateList ?? new List<PrintTemplateItem>();
        var open = PrintTemplateData.PrintTemplateID > 0
            ? TemplateList.FirstOrDefault(t => t.PrintTemplateID == PrintTemplateData.PrintTemplateID)
            : TemplateList.LastOrDefault(t => _savedTemplateName != null && t.TemplateName == _savedTemplateName);
        if (open != null)
        {
            SelectedTemplate = open;
        }
        else if (PrintTemplateData.PrintTemplateID > 0)
        {
            CloseTemplate();
        }
    }

    /// <summary>
    /// The reply to an add, update, delete or set-default: the list is asked for again, and after a
    /// new default or an update (the template may be a default) the default templates as well.
    /// </summary>
    private void TemplateChanged_Handler(object sender, PrintTemplateItemResultMessage e)
    {
        if (e.result != ResultStatus.SUCCESS.ToString())
        {
            _savedTemplateName = null;
            ToastUtils.ShowError(e.result);
            return;
        }

        ToastUtils.ShowSuccess();
        if (_taskType != null)
        {
            NApp.SendMessage(this, MessageType.WMS_PRINT_TEMPLATE_GET, _taskType);
        }

        if (e.messageType is MessageType.DELIVERY_PRINT_TEMPLATE_SET_DEFAULT or MessageType.WMS_PRINT_TEMPLATE_UPDATE)
        {
            NApp.SendMessage(this, MessageType.SERVER_USER_TASK_TYPE_DEFAULT_PRINT_TEMPLATE_LIST);
        }
    }

    private void TaskTypeDefaultPrintTemplateMessage_Handler(object sender, TaskTypeDefaultPrintTemplateMessage e)
    {
        UApp.SetPrintTemplates(e.GetData() ?? new List<TaskTypeDefaultPrintTemplate>());
    }

    /// <summary>
    /// Empties the canvas and leaves nothing open or editable.
    /// </summary>
    private void CloseTemplate()
    {
        SelectedTemplate = null;
        IsTemplateSelected = false;
        TemplateName = "";
        PrintTemplateData = NewTemplateData();
        Page?.LoadPrintTemplateData(PrintTemplateData);
        Page?.SetEnableTemplateFalse();
    }

    private static PrintTemplateData NewTemplateData() =>
        new PrintTemplateData { Components = new Dictionary<string, PrintTemplateComponentData>() };

    private static PrintTemplateComponentData LabelPanel(double width, double height, string color) =>
        new PrintTemplateComponentData
        {
            ComponentName = "PanelCherry",
            Name = "PanelCherry",
            Width = width,
            Height = height,
            Color = color,
            FontSize = 12,
        };
}
