namespace WmsStationUI.Pages.Setting;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.TextFormatting;
using Avalonia.Platform;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Collections;
using NLog;
using Semi.Avalonia.ColorPicker;
using System;
using System.Net.Mime;
using Ursa.Common;
using Ursa.Controls;
using WmsCherry.Component;
using WmsCherry.Const;
using WmsCherry.Enum;
using WmsCherry.Extension;
using WmsCherry.Helper;
using WmsCherry.Utils;
using WmsCherry.Events;
using WmsCherry.Model;
using WmsCircle.Interface;
using WmsCircle.Manager;
using WmsCircle.Model;
using WmsCircle.Printer;
using WmsLocalization.Assets;
using WmsServer.Attributes;
using WmsServer.ServerMessages;
using WmsStationUI.Pages.Setting.Dialog;
using WmsStationUI.Pages.WcsOperation.Utils;
using static Avalonia.Controls.Grid;

/// <summary>
/// 打印模板
/// </summary>
public partial class PrinterTemplate : UserControl
{
    private ComboBox ComboBoxOrderTypeList;
    private IconButton IconButtonPrinterTest;
    private IconButton IconButtonAddTemplate;
    private IconButton IconButtonEditTemplate;
    private IconButton IconButtonSetAsDefaultPrinter;
    private Border BorderPanel;
    private IconButton IconButtonText;
    private IconButton IconButtonImage;
    private IconButton IconButtonBarcode;
    private IconButton IconButtonQrcode;
    private IconButton IconButtonDelete;
    private StackPanel StackPanelTemplate;
    private Border BorderPanelTemplate;
    private ScrollViewer ScrollViewerTemplate;
    private PanelCherry PanelTemplate;
    private Canvas CanvasPanelTemplate;
    private Run TextBlockCherryId;
    private TextBox TextBoxTemplateName;
    private ColorPicker ColorPickerTemplate;
    private NumericByteUpDown FontChangedNumericByteUpDown;
    private TextBox TextBoxPanelWidth;
    private TextBox TextBoxPanelHeight;
    private TextBox TextBoxPanelX;
    private TextBox TextBoxPanelY;
    private RadioButton RadioButtonText;
    private RadioButton RadioButtonBind;
    private TextBox TextLabelText;
    private ComboBox TextLabelBind;
    private IconButton IconButtonSaveTemplate;
    private IconButton IconButtonDeleteTemplate;

    /// <summary>
    /// Builds the page in code instead of loading markup; every named control is registered in a
    /// local name scope so lookups by name resolve, and the scope is completed only after the whole
    /// tree is built.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();

        T Named<T>(T element, string name) where T : StyledElement
        {
            element.Name = name;
            nameScope.Register(name, element);
            return element;
        }

        TextBox PanelTextBox(string name, object label, string bindingPath, EventHandler<TextChangedEventArgs> onTextChanged)
        {
            var textBox = Named(new TextBox { Width = 80 }, name);
            FormItem.SetLabel(textBox, label);
            textBox.TextChanged += onTextChanged;
            textBox.Bind(TextBox.TextProperty, new Binding(bindingPath));
            return textBox;
        }

        // 第一行：订单类型、打印机、打印测试
        ComboBoxOrderTypeList = Named(new ComboBox { Width = 120 }, nameof(ComboBoxOrderTypeList));
        ComboBoxOrderTypeList.Bind(ComboBox.SelectedItemProperty, new Binding("SelectedOrderType"));
        ComboBoxOrderTypeList.Bind(ComboBox.ItemsSourceProperty, new Binding("OrderTypeList"));
        ComboBoxOrderTypeList.SelectionChanged += ComboBoxOrderTypeList_OnSelectionChanged;

        var printerNameRun = new Run { FontSize = 30, Foreground = Brushes.Green };
        printerNameRun.Bind(Run.TextProperty, new Binding("PrinterName"));

        IconButtonPrinterTest = Named(CreateIconButton(ResLanguage.PrintTest, 18, "PrintIcon", 32), nameof(IconButtonPrinterTest));
        IconButtonPrinterTest.Margin = new Thickness(10);
        IconButtonPrinterTest.Bind(IsVisibleProperty, new Binding("IsPrintTestVisible"));
        IconButtonPrinterTest.Click += IconButtonPrinterTest_OnClick;
        IconButtonPrinterTest.Bind(Button.CommandProperty, new Binding("PrintTestCommand"));

        var headerRow = CreateFrame(new Thickness(0, 0, 0, 1), new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Children =
            {
                Centered(new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Inlines = { new Run { FontSize = 30, Text = ResLanguage.Template } },
                }, new Thickness(10, 0, 0, 0)),
                Centered(ComboBoxOrderTypeList, new Thickness(10, 0, 0, 0)),
                Centered(new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Inlines = { printerNameRun },
                }, new Thickness(10, 0, 0, 0)),
                IconButtonPrinterTest,
            },
        });
        Grid.SetRow(headerRow, 0);

        // 第二行：模板选择
        var templateComboBox = new ComboBox { Width = 200 };
        templateComboBox.Bind(ComboBox.SelectedItemProperty, new Binding("SelectedTemplate"));
        templateComboBox.SelectionChanged += SelectingItemsControl_OnSelectionChanged;
        templateComboBox.Bind(ComboBox.ItemsSourceProperty, new Binding("TemplateList"));

        IconButtonAddTemplate = Named(CreateIconButton(ResLanguage.New, 16, "TemplateIcon"), nameof(IconButtonAddTemplate));
        IconButtonAddTemplate.Bind(Button.CommandProperty, new Binding("AddTemplateCommand"));

        IconButtonEditTemplate = Named(CreateIconButton(ResLanguage.Edit, 16, "TemplateIcon"), nameof(IconButtonEditTemplate));
        IconButtonEditTemplate.Bind(Button.CommandProperty, new Binding("EditTemplateCommand"));
        IconButtonEditTemplate.Bind(IsEnabledProperty, new Binding("IsTemplateSelected"));

        var templateSelector = CreateFrame(new Thickness(0, 0, 1, 1), new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Children =
            {
                Centered(new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Inlines = { new Run { FontSize = 16, Text = ResLanguage.Template } },
                }, new Thickness(10, 0, 0, 0)),
                Centered(templateComboBox, new Thickness(10, 0, 0, 0)),
                Centered(IconButtonAddTemplate, new Thickness(10, 0, 0, 0)),
                Centered(IconButtonEditTemplate, new Thickness(10, 0, 0, 0)),
            },
        });
        Grid.SetRow(templateSelector, 0);
        Grid.SetColumn(templateSelector, 0);

        IconButtonSetAsDefaultPrinter = Named(CreateIconButton(ResLanguage.Set_as_default_printer, 16, "PrintIcon"), nameof(IconButtonSetAsDefaultPrinter));
        IconButtonSetAsDefaultPrinter.Bind(Button.CommandProperty, new Binding("SetAsDefaultPrinterCommand"));
        IconButtonSetAsDefaultPrinter.Bind(IsEnabledProperty, new Binding("IsTemplateSelected"));

        var defaultPrinterCell = CreateFrame(new Thickness(0, 0, 1, 1), new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Children = { Centered(IconButtonSetAsDefaultPrinter, new Thickness(10, 0, 0, 0)) },
        });
        Grid.SetRow(defaultPrinterCell, 0);
        Grid.SetColumn(defaultPrinterCell, 1);

        var topRightCell = CreateFrame(new Thickness(0, 0, 0, 1));
        Grid.SetRow(topRightCell, 0);
        Grid.SetColumn(topRightCell, 2);

        // 组件工具栏
        IconButtonText = Named(CreateIconButton(ResLanguage.Text, 12, "TemplateIcon"), nameof(IconButtonText));
        IconButtonImage = Named(CreateIconButton(ResLanguage.Image, 12, "ImageIcon"), nameof(IconButtonImage));
        IconButtonBarcode = Named(CreateIconButton(ResLanguage.Barcode, 12, "BarcodeIcon"), nameof(IconButtonBarcode));
        IconButtonQrcode = Named(CreateIconButton(ResLanguage.Qrcode, 12, "QrcodeIcon"), nameof(IconButtonQrcode));
        IconButtonDelete = Named(CreateIconButton(ResLanguage.Delete, 12, "DeleteIcon"), nameof(IconButtonDelete));
        foreach (var componentButton in new[] { IconButtonText, IconButtonImage, IconButtonBarcode, IconButtonQrcode, IconButtonDelete })
        {
            componentButton.Click += ButtonTemplateComponent_OnClick;
        }

        var componentBar = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Top,
            Children =
            {
                new ColorView { ColorSpectrumShape = ColorSpectrumShape.Box, IsVisible = false },
                Centered(IconButtonText, new Thickness(0, 10, 0, 0)),
                Centered(IconButtonImage, new Thickness(10, 10, 0, 0)),
                Centered(IconButtonBarcode, new Thickness(10, 10, 0, 0)),
                Centered(IconButtonQrcode, new Thickness(10, 10, 0, 0)),
                Centered(IconButtonDelete, new Thickness(10, 10, 0, 0)),
            },
        };
        Grid.SetRow(componentBar, 0);
        Grid.SetColumn(componentBar, 0);

        // 模板画布
        CanvasPanelTemplate = Named(new Canvas { UseLayoutRounding = true }, nameof(CanvasPanelTemplate));

        PanelTemplate = Named(new PanelCherry
        {
            Height = 400,
            Width = 300,
            Margin = new Thickness(10),
            HorizontalAlignment = HorizontalAlignment.Left,
            Background = Brushes.Maroon,
            Child = CanvasPanelTemplate,
        }, nameof(PanelTemplate));
        PanelTemplate.AddHandler(PanelCherry.ClickEvent, new EventHandler<RoutedEventArgs>(PanelTemplate_OnClick));
        ScrollViewer.SetVerticalScrollBarVisibility(PanelTemplate, ScrollBarVisibility.Visible);

        ScrollViewerTemplate = Named(new ScrollViewer
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Visible,
            Content = PanelTemplate,
        }, nameof(ScrollViewerTemplate));

        BorderPanelTemplate = Named(new Border
        {
            Background = Brushes.AliceBlue,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            Child = ScrollViewerTemplate,
        }, nameof(BorderPanelTemplate));
        BorderPanelTemplate.PointerReleased += BorderPanelTemplate_OnPointerReleased;

        StackPanelTemplate = Named(new StackPanel
        {
            Margin = new Thickness(0, 10, 0, 0),
            Children = { BorderPanelTemplate },
        }, nameof(StackPanelTemplate));
        Grid.SetRow(StackPanelTemplate, 1);
        Grid.SetColumn(StackPanelTemplate, 0);

        // 属性面板
        TextBlockCherryId = Named(new Run { FontSize = 12, Foreground = Brushes.Maroon }, nameof(TextBlockCherryId));

        TextBoxTemplateName = Named(new TextBox { Width = 220 }, nameof(TextBoxTemplateName));
        FormItem.SetLabel(TextBoxTemplateName, ResLanguage.Name);
        TextBoxTemplateName.Bind(TextBox.TextProperty, new Binding("TemplateName"));

        ColorPickerTemplate = Named(new ColorPicker { ColorSpectrumShape = ColorSpectrumShape.Box, Width = 220 }, nameof(ColorPickerTemplate));
        FormItem.SetLabel(ColorPickerTemplate, ResLanguage.Color);
        ColorPickerTemplate.ColorChanged += ColorPickerTemplate_OnColorChanged;
        ColorPickerTemplate.Bind(ThemeProperty, new DynamicResourceExtension("HexColorPicker"));
        ColorPickerTemplate.Palette = new SemiColorLightPalette();

        FontChangedNumericByteUpDown = Named(new NumericByteUpDown { EmptyInputValue = 1 }, nameof(FontChangedNumericByteUpDown));
        FormItem.SetLabel(FontChangedNumericByteUpDown, ResLanguage.Font);
        FontChangedNumericByteUpDown.AddHandler(NumericUpDownBase<byte>.ValueChangedEvent, FontChangedNumericByteUpDown_OnValueChanged);
        FontChangedNumericByteUpDown.Step = 1;
        FontChangedNumericByteUpDown.Width = 220;
        FontChangedNumericByteUpDown.Value = 12;

        TextBoxPanelWidth = PanelTextBox(nameof(TextBoxPanelWidth), ResLanguage.Width, "PanelWidth", TextBoxPanelWidth_OnTextChanged);
        TextBoxPanelHeight = PanelTextBox(nameof(TextBoxPanelHeight), ResLanguage.Height, "PanelHeight", TextBoxPanelHeight_OnTextChanged);
        TextBoxPanelX = PanelTextBox(nameof(TextBoxPanelX), "X", "PanelX", TextBoxPanelX_OnTextChanged);
        TextBoxPanelY = PanelTextBox(nameof(TextBoxPanelY), "Y", "PanelY", TextBoxPanelY_OnTextChanged);

        RadioButtonText = Named(new RadioButton
        {
            GroupName = "TextLabelRadioButton",
            Content = ResLanguage.TextLabel,
            IsChecked = true,
        }, nameof(RadioButtonText));
        RadioButtonText.Click += RadioButtonText_OnClick;

        RadioButtonBind = Named(new RadioButton
        {
            GroupName = "TextLabelRadioButton",
            Content = ResLanguage.Bind,
        }, nameof(RadioButtonBind));
        RadioButtonBind.Click += RadioButtonBind_OnClick;

        TextLabelText = Named(new TextBox { Width = 280 }, nameof(TextLabelText));
        FormItem.SetLabel(TextLabelText, "Y");
        TextLabelText.TextChanged += TextLabelText_OnTextChanged;
        TextLabelText.IsVisible = true;
        TextLabelText.Margin = new Thickness(0, 10, 0, 0);
        TextLabelText.Bind(TextBox.TextProperty, new Binding("LabelText"));

        TextLabelBind = Named(new ComboBox
        {
            IsVisible = false,
            Width = 280,
            Margin = new Thickness(0, 10, 0, 0),
        }, nameof(TextLabelBind));
        TextLabelBind.SelectionChanged += TextLabelBind_OnSelectionChanged;
        TextLabelBind.Bind(ComboBox.ItemsSourceProperty, new Binding("BindFieldList"));

        IconButtonSaveTemplate = Named(CreateIconButton(ResLanguage.Save, 12, "SaveIcon"), nameof(IconButtonSaveTemplate));
        IconButtonSaveTemplate.Width = 170;
        IconButtonSaveTemplate.Click += IconButtonSaveTemplate_OnClick;
        IconButtonSaveTemplate.Bind(Button.CommandProperty, new Binding("SaveTemplateCommand"));

        IconButtonDeleteTemplate = Named(CreateIconButton(ResLanguage.Delete, 12, "DeleteIcon"), nameof(IconButtonDeleteTemplate));
        IconButtonDeleteTemplate.Margin = new Thickness(10, 0, 0, 0);
        IconButtonDeleteTemplate.Width = 100;
        IconButtonDeleteTemplate.Bind(Button.CommandProperty, new Binding("DeleteTemplateCommand"));

        var propertyPanel = new StackPanel
        {
            Orientation = Orientation.Vertical,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Top,
            Children =
            {
                Centered(new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Inlines = { TextBlockCherryId },
                }, new Thickness(0, 10, 0, 0)),
                new Form
                {
                    LabelPosition = Position.Left,
                    LabelWidth = new GridLength(60, GridUnitType.Pixel),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Items = { TextBoxTemplateName },
                },
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 10, 0, 0),
                    Children = { CreateForm(ColorPickerTemplate, 60) },
                },
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 10, 0, 0),
                    Children = { CreateForm(FontChangedNumericByteUpDown, 60) },
                },
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Children =
                    {
                        CreateForm(TextBoxPanelWidth, 60),
                        CreateForm(TextBoxPanelHeight, 50, new Thickness(10, 0, 0, 0)),
                    },
                },
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Children =
                    {
                        CreateForm(TextBoxPanelX, 60),
                        CreateForm(TextBoxPanelY, 50, new Thickness(10, 0, 0, 0)),
                    },
                },
                new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 10, 0, 0),
                    Children =
                    {
                        new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            Children = { RadioButtonText, RadioButtonBind },
                        },
                        TextLabelText,
                        TextLabelBind,
                    },
                },
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(0, 10, 0, 0),
                    Children = { IconButtonSaveTemplate, IconButtonDeleteTemplate },
                },
            },
        };
        Grid.SetRow(propertyPanel, 0);
        Grid.SetColumn(propertyPanel, 1);
        Grid.SetRowSpan(propertyPanel, 2);

        var designerGrid = new Grid
        {
            RowDefinitions = new RowDefinitions("1*,8*"),
            ColumnDefinitions = new ColumnDefinitions("6*,4*"),
            VerticalAlignment = VerticalAlignment.Top,
            Children = { componentBar, StackPanelTemplate, propertyPanel },
        };

        BorderPanel = Named(CreateFrame(new Thickness(0, 0, 1, 0), new StackPanel
        {
            Orientation = Orientation.Vertical,
            Margin = new Thickness(20, 0, 0, 0),
            Children = { designerGrid },
        }), nameof(BorderPanel));
        Grid.SetRow(BorderPanel, 1);
        Grid.SetColumn(BorderPanel, 0);
        Grid.SetColumnSpan(BorderPanel, 2);

        var bottomRightCell = CreateFrame(new Thickness(0));
        Grid.SetRow(bottomRightCell, 1);
        Grid.SetColumn(bottomRightCell, 2);

        var templateRow = CreateFrame(new Thickness(0, 0, 0, 1), new Grid
        {
            RowDefinitions = new RowDefinitions("1*,5*"),
            ColumnDefinitions = new ColumnDefinitions("3*,2*,1*"),
            Children = { templateSelector, defaultPrinterCell, topRightCell, BorderPanel, bottomRightCell },
        });
        Grid.SetRow(templateRow, 1);

        // 第三行
        var footerRow = CreateFrame(new Thickness(0));
        Grid.SetRow(footerRow, 2);

        Content = CreateFrame(new Thickness(1, 0, 1, 1), new Grid
        {
            RowDefinitions = new RowDefinitions("1*,8*,1*"),
            Children = { headerRow, templateRow, footerRow },
        });

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Shared cell wrapper; clipping keeps children inside the 1-pixel rounded corner, and the
    /// brush follows theme changes because it is a dynamic resource.
    /// </summary>
    private static Border CreateFrame(Thickness borderThickness, Control child = null)
    {
        var border = new Border
        {
            BorderThickness = borderThickness,
            ClipToBounds = true,
            CornerRadius = new CornerRadius(1),
            Child = child,
        };
        // A dynamic resource is bound rather than read once, so switching the Semi theme repaints
        // every frame border.
        border.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("SemiGrey1"));
        return border;
    }

    /// <summary>
    /// Wraps a control so it centres vertically inside horizontal rows; the margin sits on the
    /// wrapper, not on the child.
    /// </summary>
    private static StackPanel Centered(Control child, Thickness margin) =>
        new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Margin = margin,
            Children = { child },
        };

    /// <summary>
    /// Each field gets its own form so label widths can differ per row, such as 60 for the first
    /// column and 50 for the second.
    /// </summary>
    private static Form CreateForm(Control item, double labelWidth, Thickness margin = default) =>
        new Form
        {
            LabelPosition = Position.Left,
            LabelWidth = new GridLength(labelWidth, GridUnitType.Pixel),
            Margin = margin,
            VerticalAlignment = VerticalAlignment.Center,
            Items = { item },
        };

    /// <summary>
    /// The icon size defaults to 16; the header print-test button passes 32. The icon geometry is
    /// resolved by resource key, so a missing key leaves the icon empty.
    /// </summary>
    private static IconButton CreateIconButton(string content, double fontSize, string iconKey, double iconSize = 16)
    {
        var icon = new PathIcon { Width = iconSize, Height = iconSize };
        icon.Bind(PathIcon.DataProperty, new DynamicResourceExtension(iconKey));
        return new IconButton
        {
            Content = content,
            FontSize = fontSize,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            IconPlacement = Position.Left,
            IsLoading = false,
            Icon = icon,
        };
    }
}
