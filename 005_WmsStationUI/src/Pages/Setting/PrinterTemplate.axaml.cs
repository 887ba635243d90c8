using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using System.Linq;
using Avalonia.Input;
using WmsCherry.Component;
using WmsCircle.Entity;
using WmsCircle.Common;
using WmsCircle.Controller;
using System;
using Avalonia.Platform.Storage;
using System.Collections.Generic;
using WmsStationUI.VO;
using WmsStationUI.ViewModels;
using WmsStationUI.ViewModels.Setting;

namespace WmsStationUI.Pages.Setting;

public partial class PrinterTemplate : UserControl
{
    public PrinterTemplate()
    {
        InitializeComponent();
        DataContext = new PrinterTemplateViewModel(){Control = this};
        this.Loaded += OnLoadedHandler;
        this.SizeChanged += OnSizeChangedHandler;
    }
    
    private void OnSizeChangedHandler(object? sender, SizeChangedEventArgs e)
    {
        // Template area is 2/3 × 6/10 = 0.4 of this control's width and 0.8 × 5/6 × 8/9 ≈ 0.593 of
        // its height. For a 1200 × 900 control that gives 480 × about 533. The same formulas are
        // repeated in OnLoadedHandler and must be changed in both places.
        BorderPanelTemplate.Width = this.Bounds.Width*2d/3d*6d/10d;
        BorderPanelTemplate.Height = this.Bounds.Height*0.8d*5d/6d*8d/9d;
        ScrollViewerTemplate.Width = this.Bounds.Width*2d/3d*6d/10d;
        ScrollViewerTemplate.Height = this.Bounds.Height*0.8d*5d/6d*8d/9d;
    }

    private void OnLoadedHandler(object? sender, RoutedEventArgs e)
    {
        // Bounds are only known once the control is loaded, so the first sizing happens here and
        // not in the constructor.
        BorderPanelTemplate.Width = this.Bounds.Width*2d/3d*6d/10d;
        BorderPanelTemplate.Height = this.Bounds.Height*0.8d*5d/6d*8d/9d;
        ScrollViewerTemplate.Width = this.Bounds.Width*2d/3d*6d/10d;
        ScrollViewerTemplate.Height = this.Bounds.Height*0.8d*5d/6d*8d/9d;
        
        // 设置一些模块的可编辑状态
        SetEnableTemplateFalse();
        // Nothing can be edited or added until an order type is chosen. The order-type selection
        // handler is the one place that enables the add button.
        IconButtonEditTemplate.IsEnabled = false;
        IconButtonAddTemplate.IsEnabled = false;
    }
    
    private object _currentClickObj;
    
    /*
     * 打印模板查询设置
     */
    private void ComboBoxOrderTypeList_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // AddedItems is empty when the selection is cleared. In that case the canvas and buttons
        // are left as they are.
        if (e.AddedItems.Count > 0)
        {
            // 清除面板控件
            ClearComponent();
            // Old components are removed before the view model loads the new order type, so
            // components from two templates never mix on the canvas.
            ViewModel.ComboBoxOrderTypeList_OnSelectionChanged(e.AddedItems[0].ToString());
            // 允许创建模板
            IconButtonAddTemplate.IsEnabled = true;
        }
    }
    
    private void TextBoxPanelWidth_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // 更新组件属性
        if (TextBoxPanelWidth.IsFocused && int.TryParse(TextBoxPanelWidth.Text, out int width))
        {
            UpdateSelectObjWidth(width);
        }
    }
    
    private void TextBoxPanelHeight_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // 更新组件属性
        if (TextBoxPanelHeight.IsFocused && int.TryParse(TextBoxPanelHeight.Text, out int height))
        {
            UpdateSelectObjHeight(height);
        }
    }

    private void ColorPickerTemplate_OnColorChanged(object? sender, ColorChangedEventArgs e)
    {
        // This also fires when PanelTemplate_OnClick loads the selected component's colour into
        // the picker, so that colour is written back to the same component unchanged.
        UpdateSelectObjColor(e.NewColor);
    }

    private void UpdateSelectObjWidth(int width)
    {
        // Sizes below 10 are ignored so that the inner image (size − 5) keeps a positive size. The
        // smallest accepted value, 10, gives a 5 px image.
        if(width < 10)
            return;
        if (_currentClickObj is PanelCherry cherry)
        {
            // Each branch updates both the control and its Tag data, because the Tag is what is
            // saved and reloaded. The Tag must be a PrintTemplateComponentData or the cast throws.
            cherry.Width = width;
            ((PrintTemplateComponentData)cherry.Tag).Width = width;
        }
        else if (_currentClickObj is TextBlockCherry textBlockCherry)
        {
            textBlockCherry.Width = width;
            ((PrintTemplateComponentData)textBlockCherry.Tag).Width = width;
        }
        else if (_currentClickObj is BarcodeCherry barcodeCherry)
        {
            barcodeCherry.InnerImage.Width = width-5;
            barcodeCherry.Width = width;
            // Barcodes keep a 3:1 width-to-height ratio: width / 6 × 2 = width / 3. A width of 300
            // gives a height of 100 and an inner image of 295 × 95. Only Width goes into the Tag;
            // the derived height goes to the control only.
            barcodeCherry.Height = width/6d*2;
            barcodeCherry.InnerImage.Height = barcodeCherry.Height - 5;
            ((PrintTemplateComponentData)barcodeCherry.Tag).Width = width;
        }
        else if (_currentClickObj is QrcodeCherry qrcodeCherry)
        {
            qrcodeCherry.InnerImage.Width = width - 5;
            qrcodeCherry.Width = width;
            // QR codes stay square, so setting the width also sets the height.
            qrcodeCherry.Height = width;
            qrcodeCherry.InnerImage.Height = width - 5;
            ((PrintTemplateComponentData)qrcodeCherry.Tag).Width = width;
        }
        else if (_currentClickObj is ImageCherry imageCherry)
        {
            imageCherry.InnerImage.Width = width - 5;
            imageCherry.Width = width;
            ((PrintTemplateComponentData)imageCherry.Tag).Width = width;
        }
    }

    private void UpdateSelectObjHeight(int height)
    {
        // Same 10 px floor as for width, for the same reason.
        if(height < 10)
            return;
        if (_currentClickObj is PanelCherry cherry)
        {
            cherry.Height = height;
            ((PrintTemplateComponentData)cherry.Tag).Height = height;
        }
        else if (_currentClickObj is TextBlockCherry textBlockCherry)
        {
            textBlockCherry.Height = height;
            ((PrintTemplateComponentData)textBlockCherry.Tag).Height = height;
        }
        else if (_currentClickObj is BarcodeCherry barcodeCherry)
        {
            barcodeCherry.InnerImage.Height = height-5;
            barcodeCherry.Height = height;
            // This is the inverse of the width rule: height × 3. A height of 100 gives a width of
            // 300 and an inner image width of 295.
            barcodeCherry.Width = height/2d*6d;
            barcodeCherry.InnerImage.Width = barcodeCherry.Width - 5;
            ((PrintTemplateComponentData)barcodeCherry.Tag).Height = height;
        }
        else if(_currentClickObj is QrcodeCherry qrcodeCherry)
        {
            qrcodeCherry.InnerImage.Height = height - 5;
            qrcodeCherry.Height = height;
            qrcodeCherry.InnerImage.Width = height - 5;
            qrcodeCherry.Width = height;
            ((PrintTemplateComponentData)qrcodeCherry.Tag).Height = height;
        }
        else if(_currentClickObj is ImageCherry imageCherry)
        {
            imageCherry.InnerImage.Height = height - 5;
            imageCherry.Height = height;
            ((PrintTemplateComponentData)imageCherry.Tag).Height = height;
        }
    }

    /// <summary>
    /// Only panels (background) and text (foreground) carry a colour. Barcode, QR and image
    /// selections leave both the control and the Tag unchanged.
    /// </summary>
    private void UpdateSelectObjColor(Color color)
    {
        if (_currentClickObj is PanelCherry cherry)
        {
            // The colour is stored as its ToString form so that LoadPrintTemplateData can read it
            // back with Color.Parse.
            cherry.GetInnerPanel().Background = new ImmutableSolidColorBrush(color);
            ((PrintTemplateComponentData)cherry.Tag).Color = color.ToString();
        }
        else if (_currentClickObj is TextBlockCherry textBlockCherry)
        {
            textBlockCherry.GetInnerTextBlock().Foreground = new ImmutableSolidColorBrush(color);
            ((PrintTemplateComponentData)textBlockCherry.Tag).Color = color.ToString();
        }
    }
    
    /*
     * 设置模板设置的可编辑性
     */
    public void SetEnableTemplateFalse()
    {
        IconButtonText.IsEnabled = false;
        IconButtonBarcode.IsEnabled = false;
        IconButtonQrcode.IsEnabled = false;
        IconButtonImage.IsEnabled = false;
        IconButtonDelete.IsEnabled = false;
        IconButtonSaveTemplate.IsEnabled = false;
        IconButtonDeleteTemplate.IsEnabled = false;
        TextBoxTemplateName.IsEnabled = false;
        FontChangedNumericByteUpDown.IsEnabled = false;
        ColorPickerTemplate.IsEnabled = false;
        TextBoxPanelX.IsEnabled = false;
        TextBoxPanelY.IsEnabled = false;
        TextBoxPanelWidth.IsEnabled = false;
        TextBoxPanelHeight.IsEnabled = false;
        TextLabelText.IsEnabled = false;
        TextLabelBind.IsEnabled = false;
        RadioButtonText.IsEnabled = false;
        RadioButtonBind.IsEnabled = false;
    }
    public void SetEnableTemplateTrue()
    {
        IconButtonText.IsEnabled = true;
        IconButtonBarcode.IsEnabled = true;
        IconButtonQrcode.IsEnabled = true;
        IconButtonImage.IsEnabled = true;
        IconButtonDelete.IsEnabled = true;
        IconButtonSaveTemplate.IsEnabled = true;
        IconButtonDeleteTemplate.IsEnabled = true;
        TextBoxTemplateName.IsEnabled = true;
        FontChangedNumericByteUpDown.IsEnabled = true;
        ColorPickerTemplate.IsEnabled = true;
        TextBoxPanelX.IsEnabled = true;
        TextBoxPanelY.IsEnabled = true;
        TextBoxPanelWidth.IsEnabled = true;
        TextBoxPanelHeight.IsEnabled = true;
        TextLabelText.IsEnabled = true;
        TextLabelBind.IsEnabled = true;
        RadioButtonText.IsEnabled = true;
        RadioButtonBind.IsEnabled = true;
    }

    // 添加新的打印机模板
    public void CreatePrintTemplate()
    {
        // 创建新模板并加载
        PrintTemplateData? printTemplateData = ViewModel.CreatePrintTemplate();
        LoadPrintTemplateData(printTemplateData);
    }

    // 清除画布面板中的控件
    private void ClearComponent()
    {
        // The ScrollViewer and the PanelCherry are part of the page itself, not of a template. The
        // label background panel is reused and gets reset by the template's "PanelCherry" entry on
        // load. ToList copies the matches first, so Children is not changed while it is being
        // enumerated.
        foreach (var item in CanvasPanelTemplate.Children.Where(item => item is not ScrollViewer and not PanelCherry).ToList())
            CanvasPanelTemplate.Children.Remove(item);
    }

    private static Action<object>? lv;
        PrinterTemplateViewModel ViewModel => (PrinterTemplateViewModel)DataContext!;
        /// <summary>
        /// 加载打印机模板
        /// </summary>
        /// <param name="templateData"></param>
        public void LoadPrintTemplateData(PrintTemplateData templateData)
        {            
            // 清除面板中的控件
            ClearComponent();

            // Entries are dispatched by their ComponentName string. Names not matched below are
            // skipped without error.
            foreach (var valueObj in templateData.Components.Values)
            {
                PrintTemplateComponentData componentData = (PrintTemplateComponentData)valueObj;
                // The "PanelCherry" entry does not create a control. It sizes, colours and names
                // the existing label background, and stores the data as its Tag.
                if (componentData.ComponentName.Equals("PanelCherry"))
                {
                    PanelTemplate.Width = componentData.Width;
                    PanelTemplate.Height = componentData.Height;
                    PanelTemplate.Background = new ImmutableSolidColorBrush(Color.Parse(componentData.Color)); 
                    PanelTemplate.Tag = componentData;
                    PanelTemplate.Name = componentData.Name;
                }
                else if (componentData.ComponentName.Equals("Panel"))
                {
                    // The "Panel" entry sizes the canvas that hosts every other component.
                    CanvasPanelTemplate.Width = componentData.Width;
                    CanvasPanelTemplate.Height = componentData.Height;
                }
                else if (componentData.ComponentName.Equals("TextBlockCherry"))
                {
                    TextBlockCherry cherry = new TextBlockCherry();
                    cherry.Name = componentData.Name;
                    cherry.Text = componentData.Text;
                    cherry.Width = componentData.Width;
                    cherry.Height = componentData.Height;
                    // Every loaded component gets the same click and drag handlers. Those handlers
                    // read the Tag as PrintTemplateComponentData, so the Tag has to be set to the
                    // entry.
                    cherry.Click += PanelTemplate_OnClick;
                    cherry.MouseDown += TextBlock_PointerPressed;
                    cherry.MouseMove += TextBlock_PointerMoved;
                    cherry.MouseUp += TextBlock_PointerReleased;
                    cherry.GetInnerTextBlock().FontSize = componentData.FontSize;
                    cherry.GetInnerTextBlock().Foreground = new ImmutableSolidColorBrush(Color.Parse(componentData.Color));
                    CanvasPanelTemplate.Children.Add(cherry);
                    cherry.SetValue(Canvas.LeftProperty, componentData.X);
                    cherry.SetValue(Canvas.TopProperty, componentData.Y);
                    cherry.Tag = componentData;
                }
                else if (componentData.ComponentName.Equals("BarcodeCherry"))
                {
                    BarcodeCherry cherry = new BarcodeCherry();
                    cherry.Name = componentData.Name;
                    cherry.Barcode = componentData.Text;
                    cherry.Width = componentData.Width;
                    cherry.Height = componentData.Height;
                    cherry.Click += PanelTemplate_OnClick;
                    cherry.MouseDown += TextBlock_PointerPressed;
                    cherry.MouseMove += TextBlock_PointerMoved;
                    cherry.MouseUp += TextBlock_PointerReleased;
                    // The inner image is inset by 5 px, the same rule that UpdateSelectObjWidth
                    // and UpdateSelectObjHeight apply.
                    cherry.InnerImage.Width = componentData.Width - 5;
                    cherry.InnerImage.Height = componentData.Height - 5;
                    CanvasPanelTemplate.Children.Add(cherry);
                    cherry.SetValue(Canvas.LeftProperty, componentData.X);
                    cherry.SetValue(Canvas.TopProperty, componentData.Y);
                    cherry.Tag = componentData;
                }
                else if (componentData.ComponentName.Equals("ImageCherry"))
                {
                    ImageCherry cherry = new ImageCherry();
                    cherry.Name = componentData.Name;
                    // For images, Text holds the image location. For barcodes and QR codes, Text
                    // holds the encoded value.
                    cherry.ImageUrl = componentData.Text;
                    cherry.Width = componentData.Width;
                    cherry.Height = componentData.Height;
                    cherry.Click += PanelTemplate_OnClick;
                    cherry.MouseDown += TextBlock_PointerPressed;
                    cherry.MouseMove += TextBlock_PointerMoved;
                    cherry.MouseUp += TextBlock_PointerReleased;
                    cherry.InnerImage.Width = componentData.Width - 5;
                    cherry.InnerImage.Height = componentData.Height - 5;
                    CanvasPanelTemplate.Children.Add(cherry);
                    cherry.SetValue(Canvas.LeftProperty, componentData.X);
                    cherry.SetValue(Canvas.TopProperty, componentData.Y);
                    cherry.Tag = componentData;
                }
                else if (componentData.ComponentName.Equals("QrcodeCherry"))
                {
                    QrcodeCherry cherry = new QrcodeCherry();
                    cherry.Name = componentData.Name;
                    cherry.Barcode = componentData.Text;
                    cherry.Width = componentData.Width;
                    cherry.Height = componentData.Height;
                    cherry.Click += PanelTemplate_OnClick;
                    cherry.MouseDown += TextBlock_PointerPressed;
                    cherry.MouseMove += TextBlock_PointerMoved;
                    cherry.MouseUp += TextBlock_PointerReleased;
                    cherry.InnerImage.Width = componentData.Width - 5;
                    cherry.InnerImage.Height = componentData.Height - 5;
                    CanvasPanelTemplate.Children.Add(cherry);
                    cherry.SetValue(Canvas.LeftProperty, componentData.X);
                    cherry.SetValue(Canvas.TopProperty, componentData.Y);
                    cherry.Tag = componentData;
                }
            }
        }

        private Point _startPoint;
        private bool _isDragging;

        private void TextBlock_PointerPressed(object? sender, MouseDownEventArgs e)
        {
            // Only the left button starts a drag.
            if (!(e.Button == MouseButton.Left)) return;
            // Positions are taken relative to the canvas. This keeps the delta correct while the
            // dragged control itself moves.
            _startPoint = e.GetPosition(CanvasPanelTemplate);
            _isDragging = true;
        }

        private void TextBlock_PointerMoved(object? sender, MouseMoveEventArgs e)
        {
            if (!_isDragging) return;
            var currentPosition = e.GetPosition(CanvasPanelTemplate);
            var deltaX = currentPosition.X - _startPoint.X;
            var deltaY = currentPosition.Y - _startPoint.Y;
            var textBlock = sender as Control;
            if (textBlock == null) return;
            // GetLeft and GetTop return the positions set at load time. Each move adds only the
            // change since the last event.
            var left = Canvas.GetLeft(textBlock);
            var top = Canvas.GetTop(textBlock);
            var setLeft = left + deltaX;
            var setTop = top + deltaY;
            // Controls are kept at least 2 px from the top-left edge of the canvas.
            Canvas.SetLeft(textBlock, setLeft < 2 ? 2 : setLeft);
            Canvas.SetTop(textBlock, setTop < 2 ? 2 : setTop);
            var tag = (PrintTemplateComponentData?)textBlock.Tag;
            if (tag != null)
            {
                tag.X = left + deltaX;
                tag.Y = top + deltaY;
            }

            // Resetting the start point makes each delta relative to the previous move event, not
            // to the point where the press began.
            _startPoint = currentPosition;
        }

        private void TextBlock_PointerReleased(object? sender, MouseUpEventArgs e)
        {
            _isDragging = false;
        }
        // 拖动

        private void PanelTemplate_OnClick(object? sender, RoutedEventArgs e)
        {
            // Clicking the selected component again returns early, so fields the user has edited
            // are not overwritten.
            if (_currentClickObj == sender) return;
            _currentClickObj = sender;
            var color = SetPanelAttributeValue();
            // Setting the picker raises ColorChanged, which runs UpdateSelectObjColor against the
            // newly selected component.
            ColorPickerTemplate.Color = color!.Color;
        }

        /// <summary>
        /// 根据组件设置面板属性
        /// </summary>
        /// <returns></returns>
        private ISolidColorBrush? SetPanelAttributeValue()
        {
            if (_currentClickObj is PanelCherry panel)
            {
                var color = panel.GetInnerPanel().Background;
                TextBoxPanelX.Text = ((PrintTemplateComponentData)panel.Tag).X + "";
                TextBoxPanelY.Text = ((PrintTemplateComponentData)panel.Tag).Y + "";
                TextBoxPanelWidth.Text = ((PrintTemplateComponentData)panel.Tag).Width + "";
                TextBoxPanelHeight.Text = ((PrintTemplateComponentData)panel.Tag).Height + "";
                // The label background panel has no text or binding, so these inputs are disabled.
                TextLabelText.IsEnabled = false;
                TextLabelBind.IsEnabled = false;
                RadioButtonText.IsEnabled = false;
                RadioButtonBind.IsEnabled = false;
                return (ISolidColorBrush?)color;
            }

            if (_currentClickObj is TextBlockCherry textBlock)
            {
                var color = textBlock.GetInnerTextBlock().Foreground;
                TextBoxPanelX.Text = ((PrintTemplateComponentData)textBlock.Tag).X + "";
                TextBoxPanelY.Text = ((PrintTemplateComponentData)textBlock.Tag).Y + "";
                TextBoxPanelWidth.Text = ((PrintTemplateComponentData)textBlock.Tag).Width + "";
                TextBoxPanelHeight.Text = ((PrintTemplateComponentData)textBlock.Tag).Height + "";
                TextLabelText.IsEnabled = true;
                TextLabelBind.IsEnabled = true;
                RadioButtonText.IsEnabled = true;
                RadioButtonBind.IsEnabled = true;
                TextLabelText.Text = ((PrintTemplateComponentData)textBlock.Tag).Text;
                TextLabelBind.SelectedItem = ((PrintTemplateComponentData)textBlock.Tag).BindPropertyName;
                // Property = true means fixed text and false means a bound field. Exactly one of
                // the two radio buttons ends up checked.
                RadioButtonText.IsChecked = ((PrintTemplateComponentData)textBlock.Tag).Property;
                RadioButtonBind.IsChecked = !RadioButtonText.IsChecked;
                return (ISolidColorBrush?)color;
            }

            if (_currentClickObj is BarcodeCherry barcodeCherry)
            {
                // Barcode, QR and image colours cannot be edited, so the picker shows black for
                // them.
                var color = Colors.Black;
                TextBoxPanelX.Text = ((PrintTemplateComponentData)barcodeCherry.Tag).X + "";
                TextBoxPanelY.Text = ((PrintTemplateComponentData)barcodeCherry.Tag).Y + "";
                TextBoxPanelWidth.Text = ((PrintTemplateComponentData)barcodeCherry.Tag).Width + "";
                TextBoxPanelHeight.Text = ((PrintTemplateComponentData)barcodeCherry.Tag).Height + "";
                TextLabelText.IsEnabled = true;
                TextLabelBind.IsEnabled = true;
                RadioButtonText.IsEnabled = true;
                RadioButtonBind.IsEnabled = true;
                TextLabelText.Text = ((PrintTemplateComponentData)barcodeCherry.Tag).Text;
                TextLabelBind.SelectedItem = ((PrintTemplateComponentData)barcodeCherry.Tag).BindPropertyName;
                RadioButtonText.IsChecked = ((PrintTemplateComponentData)barcodeCherry.Tag).Property;
                RadioButtonBind.IsChecked = !RadioButtonText.IsChecked;
                return new ImmutableSolidColorBrush(color);
            }
            if (_currentClickObj is QrcodeCherry qrcodeCherry)
            {
                var color = Colors.Black;
                TextBoxPanelX.Text = ((PrintTemplateComponentData)qrcodeCherry.Tag).X + "";
                TextBoxPanelY.Text = ((PrintTemplateComponentData)qrcodeCherry.Tag).Y + "";
                TextBoxPanelWidth.Text = ((PrintTemplateComponentData)qrcodeCherry.Tag).Width + "";
                TextBoxPanelHeight.Text = ((PrintTemplateComponentData)qrcodeCherry.Tag).Height + "";
                TextLabelText.IsEnabled = true;
                TextLabelBind.IsEnabled = true;
                RadioButtonText.IsEnabled = true;
                RadioButtonBind.IsEnabled = true;
                TextLabelText.Text = ((PrintTemplateComponentData)qrcodeCherry.Tag).Text;
                TextLabelBind.SelectedItem = ((PrintTemplateComponentData)qrcodeCherry.Tag).BindPropertyName;
                RadioButtonText.IsChecked = ((PrintTemplateComponentData)qrcodeCherry.Tag).Property;
                RadioButtonBind.IsChecked = !RadioButtonText.IsChecked;
                return new ImmutableSolidColorBrush(color);
            }
            
            if (_currentClickObj is ImageCherry imageCherry)
            {
                var color = Colors.Black;
                TextBoxPanelX.Text = ((PrintTemplateComponentData)imageCherry.Tag).X + "";
                TextBoxPanelY.Text = ((PrintTemplateComponentData)imageCherry.Tag).Y + "";
                TextBoxPanelWidth.Text = ((PrintTemplateComponentData)imageCherry.Tag).Width + "";
                TextBoxPanelHeight.Text = ((PrintTemplateComponentData)imageCherry.Tag).Height + "";
                // Images still load their Text and binding values into the inputs, but those
                // inputs stay disabled.
                TextLabelText.IsEnabled = false;
                TextLabelBind.IsEnabled = false;
                RadioButtonText.IsEnabled = false;
                RadioButtonBind.IsEnabled = false;
                TextLabelText.Text = ((PrintTemplateComponentData)imageCherry.Tag).Text;
                TextLabelBind.SelectedItem = ((PrintTemplateComponentData)imageCherry.Tag).BindPropertyName;
                RadioButtonText.IsChecked = ((PrintTemplateComponentData)imageCherry.Tag).Property;
                RadioButtonBind.IsChecked = !RadioButtonText.IsChecked;
                return new ImmutableSolidColorBrush(color);
            }

            return null;
        }

        private void IconButtonText_OnClick(object? sender, RoutedEventArgs e)
        {
            // New components are added under the selected label panel by its name. When the
            // selection is not a PanelCherry, null is passed.
            ViewModel.IconButtonText_OnClick((_currentClickObj as PanelCherry)?.Name);
        }

        private void IconButtonBarcode_OnClick(object? sender, RoutedEventArgs e)
        {
            ViewModel.IconButtonBarcode_OnClick((_currentClickObj as PanelCherry)?.Name);
        }

        private void IconButtonQrcode_OnClick(object? sender, RoutedEventArgs e)
        {
            ViewModel.IconButtonQrcode_OnClick((_currentClickObj as PanelCherry)?.Name);
        }
        
        private void IconButtonImage_OnClick(object? sender, RoutedEventArgs e)
        {
            ViewModel.IconButtonImage_OnClick((_currentClickObj as PanelCherry)?.Name!);
        }

        private void IconButtonDelete_OnClick(object? sender, RoutedEventArgs e)
        {
            ViewModel.IconButtonDelete_OnClick(_currentClickObj);
        }

        private void IconButtonSaveTemplate_OnClick(object? sender, RoutedEventArgs e)
        {
            ViewModel.IconButtonSaveTemplate_OnClick(CreatePrintModuleDataObject());
        }

        private void IconButtonDeleteTemplate_OnClick(object? sender, RoutedEventArgs e)
        {
            ViewModel.IconButtonDeleteTemplate_OnClick(CreatePrintModuleDataObject());
        }
        
        /*
         * 将窗口数据封装到vo对象
         */
        public PrintModuleDataVO? CreatePrintModuleDataObject()
        {
            PrintModuleDataVO printModuleDataVo = new PrintModuleDataVO();
            printModuleDataVo.Color = ColorPickerTemplate.Color.ToString();
            printModuleDataVo.TemplateName = TextBoxTemplateName.Text;
            printModuleDataVo.Description = "";
            printModuleDataVo.TemplateType = ((OrderTypeItemVO)ComboBoxOrderTypeList.SelectedItem)?.OrderType;
            printModuleDataVo.X = int.Parse(TextBoxPanelX.Text);
            printModuleDataVo.Y = int.Parse(TextBoxPanelY.Text);
            printModuleDataVo.Width = int.Parse(TextBoxPanelWidth.Text);
            printModuleDataVo.Height = int.Parse(TextBoxPanelHeight.Text);
            return printModuleDataVo;
        }
    }
