/*
 * A print-template designer built entirely in code. InitializeComponent creates the layout and
 * registers the named controls, and PanelTemplate holds the canvas where text, barcode, QR code
 * and image elements are placed. Each element carries its PrintTemplateComponentData as Tag, the
 * same object the view model's PrintTemplateData.Components holds under the element's Name, so an
 * edit changes both the control and that entry. The selection lives in _currentClickObj, set by
 * PanelTemplate_OnClick and read by the property-panel handlers. Those handlers check focus, so
 * only user input reaches them. LoadPrintTemplateData rebuilds the canvas from data; the save
 * click copies positions back.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Input;
using WmsCherry.Component;
using WmsCircle.Entity;
using WmsStationUI.ViewModels.Setting;
using WmsLocalization.Assets;
using MouseButton = Avalonia.Input.MouseButton;
using TextBox = Avalonia.Controls.TextBox;
using Avalonia.Controls.Documents;
using WmsCircle.DataPack.System;
using WmsServer.Utils;
using Ursa.Common;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Ursa.Controls;

namespace WmsStationUI.Pages.Setting;

/// <summary>
/// 打印模板
/// </summary>
public partial class PrinterTemplate : UserControl
{
    /// <summary>
    /// InitializeComponent runs before DataContext is set, so the bindings it creates resolve once
    /// the view model arrives on the next line.
    /// </summary>
    public PrinterTemplate()
    {
        InitializeComponent();
        // The view model gets a back-reference to this control through Control.
        DataContext = new PrinterTemplateViewModel(){Control = this};
        this.Loaded += OnLoadedHandler;
        // OnUnLoaded is paired with the OnLoaded call at the end of OnLoadedHandler.
        this.Unloaded += (_, _) => ViewModel.OnUnLoaded();
        this.SizeChanged += OnSizeChangedHandler;
    }
    
    /// <summary>
    /// Keeps the template area in proportion to the page on every resize. OnLoadedHandler applies
    /// the same sizing once, when Bounds are first known.
    /// </summary>
    private void OnSizeChangedHandler(object? sender, SizeChangedEventArgs e)
    {
        // Width is 2/3 × 6/10 of the page, with 6/10 matching the 6*,4* columns of designerGrid.
        // Example: a page 1200 wide gives 1200 × 2/3 × 0.6 = 480.
        BorderPanelTemplate.Width = this.Bounds.Width*2d/3d*6d/10d;
        // The height factors equal the star shares of three nested row sets: 8 of 10, 5 of 6 and 8
        // of 9. Example: a page 1000 high gives 1000 × 0.8 × 5/6 × 8/9 ≈ 592.6.
        BorderPanelTemplate.Height = this.Bounds.Height*0.8d*5d/6d*8d/9d;
        ScrollViewerTemplate.Width = this.Bounds.Width*2d/3d*6d/10d;
        ScrollViewerTemplate.Height = this.Bounds.Height*0.8d*5d/6d*8d/9d;
    }

    /// <summary>
    /// Until a template is opened or created, editing stays locked. Adding a template is unlocked
    /// later, when an order type is chosen.
    /// </summary>
    private void OnLoadedHandler(object? sender, RoutedEventArgs e)
    {
        BorderPanelTemplate.Width = this.Bounds.Width*2d/3d*6d/10d;
        BorderPanelTemplate.Height = this.Bounds.Height*0.8d*5d/6d*8d/9d;
        ScrollViewerTemplate.Width = this.Bounds.Width*2d/3d*6d/10d;
        ScrollViewerTemplate.Height = this.Bounds.Height*0.8d*5d/6d*8d/9d;
        
        // 设置一些模块的可编辑状态
        SetEnableTemplateFalse();
        IconButtonEditTemplate.IsEnabled = false;
        IconButtonAddTemplate.IsEnabled = false;
        // The view model is started last, after the lock-out, so anything it enables afterwards is
        // not switched off again here.
        ViewModel.OnLoaded();
    }
    
    /// <summary>
    /// The element chosen by PanelTemplate_OnClick. It may be PanelTemplate itself or one of the
    /// canvas elements. It is null when nothing is chosen, for example after ClearComponent.
    /// </summary>
    private object _currentClickObj;
    
    /*
     * 打印模板查询设置
     */
    private void ComboBoxOrderTypeList_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // AddedItems is empty when the selection is cleared; then the canvas and the add button
        // are left as they are.
        if (e.AddedItems.Count > 0)
        {
            // 清除面板控件
            ClearComponent();
            // The canvas is cleared first, so elements of the previous template do not stay next
            // to the new order type's data.
            ViewModel.ComboBoxOrderTypeList_OnSelectionChanged(e.AddedItems[0].ToString());
            // 允许创建模板
            IconButtonAddTemplate.IsEnabled = true;
        }
    }
    
    /// <summary>
    /// The box is also written by its PanelWidth binding and by PanelTemplate_OnClick; the focus
    /// check lets only typing resize. Text that is not a whole number is ignored.
    /// </summary>
    private void TextBoxPanelWidth_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // 更新组件属性
        if (TextBoxPanelWidth.IsFocused && int.TryParse(TextBoxPanelWidth.Text, out int width))
        {
            UpdateSelectObjWidth(width);
        }
    }
    
    /// <summary>
    /// Same focus and parse rules as the width box, applied to height.
    /// </summary>
    private void TextBoxPanelHeight_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // 更新组件属性
        if (TextBoxPanelHeight.IsFocused && int.TryParse(TextBoxPanelHeight.Text, out int height))
        {
            UpdateSelectObjHeight(height);
        }
    }

    /// <summary>
    /// Setting the picker's Color in PanelTemplate_OnClick also raises this event. Because the
    /// selection is set before the picker, that write puts the element's own colour back.
    /// </summary>
    private void ColorPickerTemplate_OnColorChanged(object? sender, ColorChangedEventArgs e)
    {
        UpdateSelectObjColor(e.NewColor);
    }

    /// <summary>
    /// Values below 10 are ignored. Typing "150" gives "1" (ignored), then "15" (applied), then
    /// "150" (applied). Each branch sets both the control and its component data through Tag.
    /// </summary>
    private void UpdateSelectObjWidth(int width)
    {
        if(width < 10)
            return;
        if (_currentClickObj is PanelCherry cherry)
        {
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
            // Barcodes keep a 3:1 shape: width 150 gives height 150 / 6 × 2 = 50, with the inner
            // image 5 smaller on each side (145 × 45).
            barcodeCherry.InnerImage.Width = width-5;
            barcodeCherry.Width = width;
            barcodeCherry.Height = width/6d*2;
            barcodeCherry.InnerImage.Height = barcodeCherry.Height - 5;
            ((PrintTemplateComponentData)barcodeCherry.Tag).Width = width;
        }
        else if (_currentClickObj is QrcodeCherry qrcodeCherry)
        {
            // QR codes stay square. Width 120 sets both sides to 120, with the inner image at 115.
            qrcodeCherry.InnerImage.Width = width - 5;
            qrcodeCherry.Width = width;
            qrcodeCherry.Height = width;
            qrcodeCherry.InnerImage.Height = width - 5;
            ((PrintTemplateComponentData)qrcodeCherry.Tag).Width = width;
        }
        else if (_currentClickObj is ImageCherry imageCherry)
        {
            // For images only the width changes, and the height is left as it was.
            imageCherry.InnerImage.Width = width - 5;
            imageCherry.Width = width;
            ((PrintTemplateComponentData)imageCherry.Tag).Width = width;
        }
    }

    /// <summary>
    /// Mirror of UpdateSelectObjWidth, with the same floor of 10 and the same shape rules, driven
    /// by height.
    /// </summary>
    private void UpdateSelectObjHeight(int height)
    {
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
            // Height 50 gives width 50 / 2 × 6 = 150, the same 3:1 ratio that the width path
            // keeps.
            barcodeCherry.Height = height;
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
    /// Only the background panel and text elements take a colour. Barcode, QR code and image
    /// selections leave their data unchanged.
    /// </summary>
    private void UpdateSelectObjColor(Color color)
    {
        if (_currentClickObj is PanelCherry cherry)
        {
            // The panel's colour goes to its inner panel, which is what LoadPrintTemplateData also
            // sets from the stored Color.
            cherry.GetInnerPanel().Background = new ImmutableSolidColorBrush(color);
            ((PrintTemplateComponentData)cherry.Tag).Color = color.ToString();
        }
        else if (_currentClickObj is TextBlockCherry textBlockCherry)
        {
            // For text elements the colour goes to the foreground. The stored string is the form
            // that Color.Parse reads back in LoadPrintTemplateData.
            textBlockCherry.GetInnerTextBlock().Foreground = new ImmutableSolidColorBrush(color);
            ((PrintTemplateComponentData)textBlockCherry.Tag).Color = color.ToString();
        }
    }
    
    /*
     * 设置模板设置的可编辑性
     */
    public void SetEnableTemplateFalse()
    {
        // This list and the one in SetEnableTemplateTrue cover the same controls; a control added
        // to one must be added to the other.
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
    /// <summary>
    /// The inverse of SetEnableTemplateFalse. The add and edit template buttons are not part of
    /// this set.
    /// </summary>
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
        // Loading clears the canvas and builds it from the new template's components.
        LoadPrintTemplateData(printTemplateData);
    }

    // 清除画布面板中的控件
    private void ClearComponent()
    {
        // The ScrollViewer and the PanelCherry are part of the page itself, not of a template. The
        // label background panel is reused and gets reset by the template's "PanelCherry" entry on
        // load. ToList copies the matches first, so Children is not changed while it is being
        // enumerated. The selection goes with the removed components.
        foreach (var item in CanvasPanelTemplate.Children.Where(item => item is not ScrollViewer and not PanelCherry).ToList())
            CanvasPanelTemplate.Children.Remove(item);
        _currentClickObj = null;
    }

        /// <summary>
        /// DataContext is assigned once in the constructor; the cast fails if it is replaced by
        /// another type.
        /// </summary>
        PrinterTemplateViewModel ViewModel => (PrinterTemplateViewModel)DataContext!;
        /// <summary>
        /// 加载打印机模板
        /// </summary>
        /// <param name="templateData"></param>
        public void LoadPrintTemplateData(PrintTemplateData templateData)
        {            
            // 清除面板中的控件
            ClearComponent();

            // Each entry is dispatched by ComponentName, and names that match no branch are
            // skipped. Children are added in the order of Components.Values, and later ones draw
            // above earlier ones on the canvas.
            foreach (var componentData in templateData.Components.Values)
            {
                // The "PanelCherry" entry does not create a control. It sizes and colours the
                // existing label background (the panel and the canvas it holds, which the colour
                // picker changes), and stores the data as its Tag.
                if (componentData.ComponentName.Equals("PanelCherry"))
                {
                    PanelTemplate.Width = componentData.Width;
                    PanelTemplate.Height = componentData.Height;
                    PanelTemplate.Background = new ImmutableSolidColorBrush(Color.Parse(componentData.Color)); 
                    PanelTemplate.GetInnerPanel().Background = PanelTemplate.Background;
                    PanelTemplate.Tag = componentData;
                }
                else if (componentData.ComponentName.Equals("Panel"))
                {
                    // The "Panel" entry holds the canvas size. The save click writes it back under
                    // the key "Panel".
                    CanvasPanelTemplate.Width = componentData.Width;
                    CanvasPanelTemplate.Height = componentData.Height;
                }
                else if (componentData.ComponentName.Equals("TextBlockCherry"))
                {
                    // Every element type gets the same four handlers: Click selects it, and the
                    // three mouse events drag it.
                    TextBlockCherry cherry = new TextBlockCherry();
                    cherry.Name = componentData.Name;
                    cherry.Text = componentData.Text;
                    cherry.Width = componentData.Width;
                    cherry.Height = componentData.Height;
                    cherry.Click += PanelTemplate_OnClick;
                    cherry.MouseDown += Component_PointerPressed;
                    cherry.MouseMove += Component_PointerMoved;
                    cherry.MouseUp += Component_PointerReleased;
                    cherry.GetInnerTextBlock().FontSize = componentData.FontSize;
                    cherry.GetInnerTextBlock().Foreground = new ImmutableSolidColorBrush(Color.Parse(componentData.Color));
                    // The element is added and positioned before its Tag is set. The Tag is the
                    // very data object held in Components, so later edits through Tag change that
                    // entry.
                    CanvasPanelTemplate.Children.Add(cherry);
                    cherry.SetValue(Canvas.LeftProperty, componentData.X);
                    cherry.SetValue(Canvas.TopProperty, componentData.Y);
                    cherry.Tag = componentData;
                }
                else if (componentData.ComponentName.Equals("BarcodeCherry"))
                {
                    // For barcodes, QR codes and images, the stored Text holds the code content or
                    // the image URL.
                    BarcodeCherry cherry = new BarcodeCherry();
                    cherry.Name = componentData.Name;
                    cherry.Barcode = componentData.Text;
                    cherry.Width = componentData.Width;
                    cherry.Height = componentData.Height;
                    cherry.Click += PanelTemplate_OnClick;
                    cherry.MouseDown += Component_PointerPressed;
                    cherry.MouseMove += Component_PointerMoved;
                    cherry.MouseUp += Component_PointerReleased;
                    // The inner image is 5 smaller than the element on each side, the same margin
                    // the resize methods keep.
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
                    cherry.ImageUrl = componentData.Text;
                    cherry.Width = componentData.Width;
                    cherry.Height = componentData.Height;
                    cherry.Click += PanelTemplate_OnClick;
                    cherry.MouseDown += Component_PointerPressed;
                    cherry.MouseMove += Component_PointerMoved;
                    cherry.MouseUp += Component_PointerReleased;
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
                    cherry.MouseDown += Component_PointerPressed;
                    cherry.MouseMove += Component_PointerMoved;
                    cherry.MouseUp += Component_PointerReleased;
                    cherry.InnerImage.Width = componentData.Width - 5;
                    cherry.InnerImage.Height = componentData.Height - 5;
                    CanvasPanelTemplate.Children.Add(cherry);
                    cherry.SetValue(Canvas.LeftProperty, componentData.X);
                    cherry.SetValue(Canvas.TopProperty, componentData.Y);
                    cherry.Tag = componentData;
                }
            }
        }

        /// <summary>
        /// Drag state is shared by all elements, so only one drag runs at a time. _startPoint is in
        /// canvas coordinates.
        /// </summary>
        private Point _startPoint;
        private bool _isDragging;

        /// <summary>
        /// Only the four element types start a drag, and only with the left button.
        /// </summary>
        private void Component_PointerPressed(object? sender, MouseDownEventArgs e)
        {
            Border control;
            if (sender is TextBlockCherry)
            {
                control = (TextBlockCherry)sender;
            }
            else if (sender is BarcodeCherry)
            {
                control = (BarcodeCherry)sender;
            }
            else if (sender is QrcodeCherry)
            {
                control = (QrcodeCherry)sender;
            }
            else if (sender is ImageCherry)
            {
                control = (ImageCherry)sender;
            }
            else
            {
                return;
            }

            if (!(e.Button == MouseButton.Left)) return;
            // The point is taken relative to the canvas rather than the element. The element
            // itself moves during the drag, so a point relative to it would drift.
            _startPoint = e.GetPosition(CanvasPanelTemplate);
            _isDragging = true;
        }

        /// <summary>
        /// Moves the dragged element by the pointer's change since the previous event.
        /// </summary>
        private void Component_PointerMoved(object? sender, MouseMoveEventArgs e)
        {
            if (!_isDragging) return;
            Border control;
            if (sender is TextBlockCherry)
            {
                control = (TextBlockCherry)sender;
            }
            else if (sender is BarcodeCherry)
            {
                control = (BarcodeCherry)sender;
            }
            else if (sender is QrcodeCherry)
            {
                control = (QrcodeCherry)sender;
            }
            else if (sender is ImageCherry)
            {
                control = (ImageCherry)sender;
            }
            else
            {
                return;
            }

            var currentPosition = e.GetPosition(CanvasPanelTemplate);
            var deltaX = currentPosition.X - _startPoint.X;
            var deltaY = currentPosition.Y - _startPoint.Y;
            var element = sender as Control;
            if (element == null) return;
            // GetLeft and GetTop return the positions set at load time. Each move adds only the
            // change since the last event. Canvas.GetLeft returns NaN when Left has never been
            // set. Every element added here is given Left and Top first.
            var left = Canvas.GetLeft(element);
            var top = Canvas.GetTop(element);
            var setLeft = left + deltaX;
            var setTop = top + deltaY;
            // Left and Top have a floor of 2. Example: Left 50 and start point (100, 100), with
            // the pointer at (53, 100), gives 50 − 47 = 3; a further move of −4 gives −1, which is
            // set as 2.
            Canvas.SetLeft(element, setLeft < 2 ? 2 : setLeft);
            Canvas.SetTop(element, setTop < 2 ? 2 : setTop);
            var tag = (PrintTemplateComponentData?)element.Tag;
            if (tag != null)
            {
                tag.X = left + deltaX;
                tag.Y = top + deltaY;
            }

            // Moving the reference point makes the next delta incremental; without it each event
            // would add the whole distance from the press again.
            _startPoint = currentPosition;
        }


    /// <summary>
    /// Makes sure the element has an entry in Components, keyed by its Name. A new entry starts
    /// with defaults and becomes the element's Tag. Then, for new and existing entries alike, size
    /// and position are refreshed from the control. Callers position the element first, because
    /// Left and Top are read here.
    /// </summary>
    public void StoreComponentData(Border border)
    {
        var printTemplateData = this.ViewModel.PrintTemplateData;
        if (!printTemplateData.Components.ContainsKey(border.Name))
        {
            PrintTemplateComponentData printTemplateComponent = new PrintTemplateComponentData
            {
                ComponentName = border.GetType().Name,
                Name = border.Name,
                Text = "",
                Bind = "",
                Width = (int)border.Width,
                Height = (int)border.Height,
                X = (int)Canvas.GetLeft(border),
                Y = (int)Canvas.GetTop(border),
                Color = "#000000",
                FontSize = 12,
            };
            border.Tag = printTemplateComponent;
            printTemplateData.Components.Add(border.Name, printTemplateComponent);
        }

        if (printTemplateData.Components.TryGetValue(border.Name, out var printTemplateComponentData))
        {
            // The int casts drop fractions: a width of 100.7 is stored as 100.
            printTemplateComponentData.Width = (int)border.Width;
            printTemplateComponentData.Height = (int)border.Height;
            printTemplateComponentData.X = (int)Canvas.GetLeft(border);
            printTemplateComponentData.Y = (int)Canvas.GetTop(border);

            // Type-specific content: text elements also store colour and font size, while the
            // other three store only their code text or image URL.
            if (border is TextBlockCherry textBlockCherry)
            {
                printTemplateComponentData.Text = textBlockCherry.Text;
                printTemplateComponentData.Color = textBlockCherry.GetInnerTextBlock().Foreground.ToString();
                printTemplateComponentData.FontSize = (int)textBlockCherry.GetInnerTextBlock().FontSize;
            }
            else if (border is BarcodeCherry barcodeCherry)
            {
                printTemplateComponentData.Text = barcodeCherry.Barcode;
            }
            else if (border is ImageCherry imageCherry)
            {
                printTemplateComponentData.Text = imageCherry.ImageUrl;
            }
            else if (border is QrcodeCherry qrcodeCherry)
            {
                printTemplateComponentData.Text = qrcodeCherry.Barcode;
            }
        }
    }

    /// <summary>
    /// All five toolbar buttons share this handler. It tells them apart by comparing Content with
    /// the ResLanguage strings that CreateIconButton also used as their Content.
    /// </summary>
    private void ButtonTemplateComponent_OnClick(object sender, RoutedEventArgs e)
    {
        var btn = (Ursa.Controls.IconButton)sender;
        if (btn.Content.Equals(ResLanguage.Text))
        {
            // Every new element starts at (100, 100) with the same pointer handlers. It has to be
            // on the canvas and positioned before StoreComponentData reads its Left, Top,
            // Width and Height.
            var textBlock = new TextBlockCherry
            {
                Text = "Un bind data",
                Width = 100,
                Height = 30,
            };
            textBlock.Click += PanelTemplate_OnClick;
            textBlock.MouseDown += Component_PointerPressed;
            textBlock.MouseMove += Component_PointerMoved;
            textBlock.MouseUp += Component_PointerReleased;
            CanvasPanelTemplate.Children.Add(textBlock);
            Canvas.SetLeft(textBlock, 100);
            Canvas.SetTop(textBlock, 100);
            StoreComponentData(textBlock);
        }
        else if (btn.Content.Equals(ResLanguage.Image))
        {
            var imageCherry = new ImageCherry();
            imageCherry.Click += PanelTemplate_OnClick;
            imageCherry.MouseDown += Component_PointerPressed;
            imageCherry.MouseMove += Component_PointerMoved;
            imageCherry.MouseUp += Component_PointerReleased;
            // A new image starts with an image from the application's own resources.
            imageCherry.ImageUrl = "avares://WmsStationUI/Assets/welletra_logo.png";
            CanvasPanelTemplate.Children.Add(imageCherry);
            Canvas.SetLeft(imageCherry, 100);
            Canvas.SetTop(imageCherry, 100);
            StoreComponentData(imageCherry);
        }
        else if (btn.Content.Equals(ResLanguage.Barcode))
        {
            var barcodeCherry = new BarcodeCherry();
            // New barcodes and QR codes start with placeholder content, which the text box can
            // replace later.
            barcodeCherry.Barcode = "1234567890";
            barcodeCherry.Click += PanelTemplate_OnClick;
            barcodeCherry.MouseDown += Component_PointerPressed;
            barcodeCherry.MouseMove += Component_PointerMoved;
            barcodeCherry.MouseUp += Component_PointerReleased;
            CanvasPanelTemplate.Children.Add(barcodeCherry);
            Canvas.SetLeft(barcodeCherry, 100);
            Canvas.SetTop(barcodeCherry, 100);
            StoreComponentData(barcodeCherry);
        }
        else if (btn.Content.Equals(ResLanguage.Qrcode))
        {
            var qrcodeCherry = new QrcodeCherry();
            qrcodeCherry.Barcode = "1234567890";
            qrcodeCherry.Click += PanelTemplate_OnClick;
            qrcodeCherry.MouseDown += Component_PointerPressed;
            qrcodeCherry.MouseMove += Component_PointerMoved;
            qrcodeCherry.MouseUp += Component_PointerReleased;
            CanvasPanelTemplate.Children.Add(qrcodeCherry);
            Canvas.SetLeft(qrcodeCherry, 100);
            Canvas.SetTop(qrcodeCherry, 100);
            StoreComponentData(qrcodeCherry);
        }
        else if (btn.Content.Equals(ResLanguage.Delete))
        {
            // Delete does nothing while nothing is selected.
            if (_currentClickObj == null)
            {
                return;
            }
            Border selected = (Border)_currentClickObj;
            // The element is removed from the canvas, and its entry is removed from Components by
            // Name, so saving no longer finds it.
            CanvasPanelTemplate.Children.Remove(selected);
            
            // 从 ViewModel 中移除组件数据
            var printTemplateData = this.ViewModel.PrintTemplateData;
            printTemplateData.Components.Remove(selected.Name);
        }
    }

    /// <summary>
    /// A drag ends only on release of the left button, the same button that starts it in
    /// Component_PointerPressed.
    /// </summary>
    private void Component_PointerReleased(object sender, MouseUpEventArgs e)
    {
        if (e.Args.InitialPressMouseButton == MouseButton.Left)
        {
            _isDragging = false;
        }
    }

    /// <summary>
    /// Selects the clicked element and fills the property panel from it.
    /// </summary>
    private void PanelTemplate_OnClick(object sender, RoutedEventArgs e)
    {
        _currentClickObj = sender;
        
        // Fields are reset first, so a type that does not set a field shows 0 rather than the
        // previous selection's value. These writes come from code, so the focus checks keep them
        // from reaching the element.
        TextBoxPanelWidth.Text = "0";
        TextBoxPanelHeight.Text = "0";
        TextBoxPanelX.Text = "0";
        TextBoxPanelY.Text = "0";
        // Font 2 is below the floor of 10 in the font handler, so this reset is never applied to a
        // text element.
        FontChangedNumericByteUpDown.Value = 2;
        
        if (sender is PanelCherry panel)
        {
            TextBoxPanelWidth.Text = panel.Width.ToString();
            TextBoxPanelHeight.Text = panel.Height.ToString();
            TextBoxPanelX.Text = Canvas.GetLeft(panel).ToString();
            TextBoxPanelY.Text = Canvas.GetTop(panel).ToString();
            // A background that is not an immutable solid brush leaves the picker on the previous
            // colour.
            var brush = panel.GetInnerPanel().Background as ImmutableSolidColorBrush;
            if (brush != null)
            {
                this.ColorPickerTemplate.Color = brush.Color;
            }
            SelectedComponentName.Text = panel.Name;
        }
        else if (sender is TextBlockCherry textBlockCherry)
        {
            TextBoxPanelWidth.Text = textBlockCherry.Width.ToString();
            TextBoxPanelHeight.Text = textBlockCherry.Height.ToString();
            TextBoxPanelX.Text = Canvas.GetLeft(textBlockCherry).ToString();
            TextBoxPanelY.Text = Canvas.GetTop(textBlockCherry).ToString();
            var brush = textBlockCherry.GetInnerTextBlock().Foreground as ImmutableSolidColorBrush;
            if (brush != null)
            {
                this.ColorPickerTemplate.Color = brush.Color;
            }
            else
            {
                // A foreground that is not an immutable solid brush shows as black.
                this.ColorPickerTemplate.Color = Avalonia.Media.Colors.Black;
            }
            FontChangedNumericByteUpDown.Value = (byte)textBlockCherry.GetInnerTextBlock().FontSize;
            SelectedComponentName.Text = textBlockCherry.Name;
            var printTemplateComponentData = textBlockCherry.Tag as PrintTemplateComponentData;
            if (printTemplateComponentData != null)
            {
                // A non-empty Bind decides which editor shows: the field list with the bound
                // field, or the free text box with the element's current text.
                if (!string.IsNullOrEmpty(printTemplateComponentData.Bind))
                {
                    this.RadioButtonBind.IsChecked = true;
                    this.TextLabelBind.SelectedItem = printTemplateComponentData.Bind;
                    this.TextLabelBind.IsVisible = true;
                    this.TextLabelText.IsVisible = false;
                }
                else
                {
                    this.RadioButtonText.IsChecked = true;
                    this.TextLabelText.Text = textBlockCherry.Text;
                    this.TextLabelText.IsVisible = true;
                    this.TextLabelBind.IsVisible = false;
                }
            }
            
        }
        else if (sender is BarcodeCherry barcodeCherry)
        {
            // Barcodes fill the same fields without colour or font, and show their code text in
            // the free-text editor.
            TextBoxPanelWidth.Text = barcodeCherry.Width.ToString();
            TextBoxPanelHeight.Text = barcodeCherry.Height.ToString();
            TextBoxPanelX.Text = Canvas.GetLeft(barcodeCherry).ToString();
            TextBoxPanelY.Text = Canvas.GetTop(barcodeCherry).ToString();
            SelectedComponentName.Text = barcodeCherry.Name;
            var printTemplateComponentData = barcodeCherry.Tag as PrintTemplateComponentData;
            if (printTemplateComponentData != null)
            {
                if (!string.IsNullOrEmpty(printTemplateComponentData.Bind))
                {
                    this.RadioButtonBind.IsChecked = true;
                    this.TextLabelBind.SelectedItem = printTemplateComponentData.Bind;
                    this.TextLabelBind.IsVisible = true;
                    this.TextLabelText.IsVisible = false;
                }
                else
                {
                    this.RadioButtonText.IsChecked = true;
                    this.TextLabelText.Text = barcodeCherry.Barcode;
                    this.TextLabelText.IsVisible = true;
                    this.TextLabelBind.IsVisible = false;
                }
            }
        }
        else if (sender is QrcodeCherry qrcodeCherry)
        {
            // QR codes are handled the same way as barcodes.
            TextBoxPanelWidth.Text = qrcodeCherry.Width.ToString();
            TextBoxPanelHeight.Text = qrcodeCherry.Height.ToString();
            TextBoxPanelX.Text = Canvas.GetLeft(qrcodeCherry).ToString();
            TextBoxPanelY.Text = Canvas.GetTop(qrcodeCherry).ToString();
            SelectedComponentName.Text = qrcodeCherry.Name;
            var printTemplateComponentData = qrcodeCherry.Tag as PrintTemplateComponentData;
            if (printTemplateComponentData != null)
            {
                if (!string.IsNullOrEmpty(printTemplateComponentData.Bind))
                {
                    this.RadioButtonBind.IsChecked = true;
                    this.TextLabelBind.SelectedItem = printTemplateComponentData.Bind;
                    this.TextLabelBind.IsVisible = true;
                    this.TextLabelText.IsVisible = false;
                }
                else
                {
                    this.RadioButtonText.IsChecked = true;
                    this.TextLabelText.Text = qrcodeCherry.Barcode;
                    this.TextLabelText.IsVisible = true;
                    this.TextLabelBind.IsVisible = false;
                }
            }
        }
        else if (sender is ImageCherry imageCherry)
        {
            // For images, the free-text editor shows the image URL.
            TextBoxPanelWidth.Text = imageCherry.Width.ToString();
            TextBoxPanelHeight.Text = imageCherry.Height.ToString();
            TextBoxPanelX.Text = Canvas.GetLeft(imageCherry).ToString();
            TextBoxPanelY.Text = Canvas.GetTop(imageCherry).ToString();
            SelectedComponentName.Text = imageCherry.Name;
            var printTemplateComponentData = imageCherry.Tag as PrintTemplateComponentData;
            if (printTemplateComponentData != null)
            {
                if (!string.IsNullOrEmpty(printTemplateComponentData.Bind))
                {
                    this.RadioButtonBind.IsChecked = true;
                    this.TextLabelBind.SelectedItem = printTemplateComponentData.Bind;
                    this.TextLabelBind.IsVisible = true;
                    this.TextLabelText.IsVisible = false;
                }
                else
                {
                    this.RadioButtonText.IsChecked = true;
                    this.TextLabelText.Text = imageCherry.ImageUrl;
                    this.TextLabelText.IsVisible = true;
                    this.TextLabelBind.IsVisible = false;
                }
            }
        }
    }

    /// <summary>
    /// PointerReleased bubbles, so releases on the canvas elements also reach here unless an inner
    /// control marks them handled.
    /// </summary>
    private void BorderPanelTemplate_OnPointerReleased(object sender, PointerReleasedEventArgs e)
    {
        if (e.InitialPressMouseButton == MouseButton.Left)
        {
            // 在空白页，隐藏Panel参数内容
            PanelTemplate.OnLostFocus();
        }
    }

    /// <summary>
    /// Moves the selected element to the typed X. The same focus and parse checks apply as for the
    /// size boxes.
    /// </summary>
    private void TextBoxPanelX_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (!((TextBox)sender).IsFocused)
        {
            return;
        }
        if (string.IsNullOrEmpty(TextBoxPanelX.Text))
        {
            return;
        }
        // Nothing moves while no element is selected, or while the text is not yet a number, such
        // as "-" or "1a" while the user is still typing.
        var control = (Border)_currentClickObj;
        if (control == null || !double.TryParse(TextBoxPanelX.Text, out var x))
        {
            return;
        }
        // A typed value is applied as given; the floor of 2 applies only when dragging.
        Canvas.SetLeft(control, x);
        
        // 更新对应的 TemplateComponent 属性
        if (_currentClickObj is TextBlockCherry textBlockCherry)
        {
            var componentData = textBlockCherry.Tag as PrintTemplateComponentData;
            if (componentData != null)
            {
                componentData.X = x;
            }
        }
        else if (_currentClickObj is BarcodeCherry barcodeCherry)
        {
            var componentData = barcodeCherry.Tag as PrintTemplateComponentData;
            if (componentData != null)
            {
                componentData.X = x;
            }
        }
        else if (_currentClickObj is QrcodeCherry qrcodeCherry)
        {
            var componentData = qrcodeCherry.Tag as PrintTemplateComponentData;
            if (componentData != null)
            {
                componentData.X = x;
            }
        }
        else if (_currentClickObj is ImageCherry imageCherry)
        {
            var componentData = imageCherry.Tag as PrintTemplateComponentData;
            if (componentData != null)
            {
                componentData.X = x;
            }
        }
    }

    /// <summary>
    /// Same rules as the X handler, applied to Top and the data's Y.
    /// </summary>
    private void TextBoxPanelY_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (!((TextBox)sender).IsFocused)
        {
            return;
        }

        if (string.IsNullOrEmpty(TextBoxPanelY.Text))
        {
            return;
        }
        var control = (Border)_currentClickObj;
        if (control == null || !double.TryParse(TextBoxPanelY.Text, out var y))
        {
            return;
        }
        Canvas.SetTop(control, y);
        
        // 更新对应的 TemplateComponent 属性
        if (_currentClickObj is TextBlockCherry textBlockCherry)
        {
            var componentData = textBlockCherry.Tag as PrintTemplateComponentData;
            if (componentData != null)
            {
                componentData.Y = y;
            }
        }
        else if (_currentClickObj is BarcodeCherry barcodeCherry)
        {
            var componentData = barcodeCherry.Tag as PrintTemplateComponentData;
            if (componentData != null)
            {
                componentData.Y = y;
            }
        }
        else if (_currentClickObj is QrcodeCherry qrcodeCherry)
        {
            var componentData = qrcodeCherry.Tag as PrintTemplateComponentData;
            if (componentData != null)
            {
                componentData.Y = y;
            }
        }
        else if (_currentClickObj is ImageCherry imageCherry)
        {
            var componentData = imageCherry.Tag as PrintTemplateComponentData;
            if (componentData != null)
            {
                componentData.Y = y;
            }
        }
    }

    /// <summary>
    /// The focus test also looks at focus within the control, because typing goes to its inner text
    /// box.
    /// </summary>
    private void FontChangedNumericByteUpDown_OnValueChanged(object sender, Ursa.Controls.ValueChangedEventArgs<byte> e)
    {
        if (!FontChangedNumericByteUpDown.IsFocused && !FontChangedNumericByteUpDown.IsKeyboardFocusWithin)
        {
            return;
        }
        // Changes that start or end below 10 are ignored, so stepping from 9 to 10 does nothing. A
        // null value passes this test and is stopped by the null check below.
        if (e.NewValue < 10 || e.OldValue < 10)
        {
            return;
        }
        if (_currentClickObj is TextBlockCherry textBlockCherry)
        {
            if (e.NewValue != null && e.OldValue != null)
            {
                var fontSizeChange = e.NewValue - e.OldValue;
                // The width follows the font: 10 px per point. Example: 12→14 adds 20, and 14→12
                // removes 20.
                if (fontSizeChange > 0)
                {
                    textBlockCherry.Width += fontSizeChange.Value * 10;
                }
                else if (fontSizeChange < 0)
                {
                    fontSizeChange = -fontSizeChange;
                    textBlockCherry.Width -= fontSizeChange.Value * 10;
                }

                // The width box is not focused at this point, so this write does not resize the
                // element again.
                TextBoxPanelWidth.Text = textBlockCherry.Width.ToString();
                textBlockCherry.GetInnerTextBlock().FontSize = (double)e.NewValue;
                
                var templateComponentData = (PrintTemplateComponentData)textBlockCherry.Tag;
                templateComponentData.FontSize = (int)e.NewValue;
            }
        }
    }

    /// <summary>
    /// The radio buttons only swap the visible editor; the element's data changes when text is
    /// typed or a field is chosen.
    /// </summary>
    private void RadioButtonText_OnClick(object sender, RoutedEventArgs e)
    {
        this.TextLabelText.IsVisible = true;
        this.TextLabelBind.IsVisible = false;
    }

    private void RadioButtonBind_OnClick(object sender, RoutedEventArgs e)
    {
        this.TextLabelText.IsVisible = false;
        this.TextLabelBind.IsVisible = true;
    }

    /// <summary>
    /// The focus check ignores writes from the LabelText binding and from PanelTemplate_OnClick.
    /// Empty text is skipped, so clearing the box keeps the last non-empty content on the element.
    /// </summary>
    private void TextLabelText_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        var textBox = (TextBox)sender;
        if (!textBox.IsFocused)
        {
            return;
        }
        if (string.IsNullOrEmpty(textBox.Text))
        {
            return;
        }
        if (_currentClickObj is TextBlockCherry textBlockCherry)
        {
            var printTemplateComponentData = textBlockCherry.Tag as PrintTemplateComponentData;
            // Tag is read with 'as' but used without a null check, so this expects the element to
            // have been through StoreComponentData.
            printTemplateComponentData.Text = textBox.Text;
            // The data and the control are both set, so saving keeps the typed content.
            textBlockCherry.Text = textBox.Text;
        }
        else if (_currentClickObj is BarcodeCherry barcodeCherry)
        {
            var printTemplateComponentData = barcodeCherry.Tag as PrintTemplateComponentData;
            printTemplateComponentData.Text = textBox.Text;
            barcodeCherry.Barcode = textBox.Text;
        }
        else if (_currentClickObj is QrcodeCherry qrcodeCherry)
        {
            var printTemplateComponentData = qrcodeCherry.Tag as PrintTemplateComponentData;
            printTemplateComponentData.Text = textBox.Text;
            qrcodeCherry.Barcode = textBox.Text;
        }
        else if (_currentClickObj is ImageCherry imageCherry)
        {
            var printTemplateComponentData = imageCherry.Tag as PrintTemplateComponentData;
            printTemplateComponentData.Text = textBox.Text;
            imageCherry.ImageUrl = textBox.Text;
        }
    }

    /// <summary>
    /// There is no focus check, so setting SelectedItem in PanelTemplate_OnClick also runs this and
    /// writes back the same Bind.
    /// </summary>
    private void TextLabelBind_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count > 0 && _currentClickObj != null)
        {
            if ((_currentClickObj as Border)!.Tag != null)
            {
                var componentData = ((Border)_currentClickObj).Tag as PrintTemplateComponentData;
                componentData!.Bind = e.AddedItems[0].ToString();
                if (_currentClickObj is TextBlockCherry textBlockCherry)
                {
                    // A bound text element shows its field name in brackets: choosing Qty sets
                    // both Text and the stored Text to "[Qty]".
                    textBlockCherry.Text = "[" + componentData.Bind + "]";
                    componentData.Text = textBlockCherry.Text;
                }
            }
        }
    }

    private void TemplateComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count > 0)
        {
            // Opening is left to the view model. An item that is not a PrintTemplateItem is passed
            // as null.
            ViewModel.OpenTemplate(e.AddedItems[0] as PrintTemplateItem);
        }
    }

    /// <summary>
    /// 点击保存模板按钮
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void IconButtonSaveTemplate_OnClick(object? sender, RoutedEventArgs e)
    {
        // Avalonia raises Click before it runs the bound command, so these positions and sizes are
        // written before SaveTemplateCommand runs. With an empty canvas nothing is copied.
        if (CanvasPanelTemplate.Children.Count > 0)
        {
            var printTemplateData = ViewModel.PrintTemplateData;
            foreach (Control item in CanvasPanelTemplate.Children)
            {
                // Any child that is not a ScrollViewer is treated as a Border and matched to its
                // entry by Name. Children without an entry are skipped.
                if (item is not ScrollViewer)
                {
                    var borderItem = (Border)item;
                    if (printTemplateData.Components.TryGetValue(borderItem.Name, out var templateComponent))
                    {
                        templateComponent.X = Canvas.GetLeft(borderItem);
                        templateComponent.Y = Canvas.GetTop(borderItem);
                        templateComponent.Width = borderItem.Width;
                        templateComponent.Height = borderItem.Height;
                    }
                }
            }

            // The canvas size goes in under the key "Panel". If there is no such entry, one is
            // made with 300 × 400, the size PanelTemplate starts with.
            if (printTemplateData.Components.TryGetValue("Panel", out var panelTemplateComponent))
            {
                panelTemplateComponent.Width = CanvasPanelTemplate.Width;
                panelTemplateComponent.Height = CanvasPanelTemplate.Height;
                
            }
            else
            {
                printTemplateData.Components.Add("Panel",new PrintTemplateComponentData()
                {
                    ComponentName = "Panel",
                    Name = "PanelCanvas",
                    Width = 300,
                    Height = 400,
                    FontSize = 12,
                });
            }
        }
    }

    /// <summary>
    /// The print test button shows only while the view model's IsPrintTestVisible is true.
    /// </summary>
    private void IconButtonPrinterTest_OnClick(object? sender, RoutedEventArgs e)
    {
        PrintUtils.PrintTest();
    }
    
    /// <summary>
    /// These fields are assigned in InitializeComponent under their own names and registered in the
    /// NameScope, so finding a control by name gives the same instance.
    /// </summary>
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
    private Run SelectedComponentName;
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
    /// Builds the whole tree in code. The outer grid has rows 1*,8*,1*: header, template area and
    /// footer. The template area has rows 1*,5* and columns 3*,2*,1*, and its lower row holds
    /// BorderPanel across two columns. BorderPanel holds designerGrid (rows 1*,8*, columns 6*,4*)
    /// with the toolbar, the canvas in PanelTemplate, and the property panel. Named sets each name
    /// and registers it. The scope is attached to this control and completed at the end, once every
    /// name is in.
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
        templateComboBox.SelectionChanged += TemplateComboBox_OnSelectionChanged;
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
        SelectedComponentName = Named(new Run { FontSize = 12, Foreground = Brushes.Maroon }, nameof(SelectedComponentName));

        TextBoxTemplateName = Named(new TextBox { Width = 220 }, nameof(TextBoxTemplateName));
        FormItem.SetLabel(TextBoxTemplateName, ResLanguage.Name);
        TextBoxTemplateName.Bind(TextBox.TextProperty, new Binding("TemplateName"));

        ColorPickerTemplate = Named(new ColorPicker { ColorSpectrumShape = ColorSpectrumShape.Box, Width = 220 }, nameof(ColorPickerTemplate));
        FormItem.SetLabel(ColorPickerTemplate, ResLanguage.Color);
        ColorPickerTemplate.ColorChanged += ColorPickerTemplate_OnColorChanged;
        ColorPickerTemplate.Palette = new FluentColorPalette();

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
                    Inlines = { SelectedComponentName },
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
    /// Builds the framing border used for every cell. Its BorderBrush follows the SemiGrey1 dynamic
    /// resource, so it updates when that resource changes. A null child gives an empty framed cell.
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
        border.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("SemiGrey1"));
        return border;
    }

    /// <summary>
    /// Wraps a control in a vertically centred StackPanel that carries the margin.
    /// </summary>
    private static StackPanel Centered(Control child, Thickness margin) =>
        new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Margin = margin,
            Children = { child },
        };

    /// <summary>
    /// A one-item Form with its label on the left. The label text comes from FormItem.SetLabel on
    /// the item.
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
    /// The Content set here is the string that ButtonTemplateComponent_OnClick compares against.
    /// The icon geometry comes from a dynamic resource named by iconKey.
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
