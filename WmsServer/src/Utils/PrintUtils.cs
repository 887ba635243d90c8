/*
 * Turns a delivery label template into an Avalonia canvas. The template is stored as a JSON list
 * of components, which become text, barcode, QR code and image controls. Those controls are filled
 * from a print-data object, and the rendered canvas is saved as a PNG under Assets/print in the
 * application folder. The built canvas sits in a static cache keyed by order type. It is rebuilt
 * only when the default template in UApp.PrintTemplateMap differs from the one it came from.
 * PrintDelivery runs these steps and sends the PNG to the configured printer. InitPrintTemplate
 * and PrintTest run the same path with fixed sample data.
 */
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Imaging;
using SkiaSharp;
using WmsCherry;
using WmsCherry.Component;
using WmsCircle;
using WmsCircle.DataPack.System;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsLocalization.Assets;
using WmsServer.Config;
using WmsServer.Core;

namespace WmsServer.Utils;

/// <summary>
/// Cache entry holding a built canvas, the component data behind each of its child controls, and
/// the template it was built from.
/// </summary>
public class PrintTemplateCanvasItem
{
    public Canvas? Canvas { get; set; }
    /// <summary>
    /// Holds only child controls; the Panel or PanelCherry component sizes the canvas itself and
    /// never appears here.
    /// </summary>
    public Dictionary<Control, PrintTemplateComponentData>? ComponentEntity { get; set; }
    /// <summary>
    /// Compared with the configured template to decide whether the canvas must be rebuilt; null
    /// until set after a build.
    /// </summary>
    public TaskTypeDefaultPrintTemplate? Source { get; set; }
}

/// <summary>
/// Builds a label layout once, fills it with order data and renders it to a PNG. The built canvas
/// is cached per order type and built again when another default template is set.
/// </summary>
public static class PrintUtils
{
    /// <summary>
    /// Full path of Assets/print under the application base directory, fixed by the static
    /// constructor.
    /// </summary>
    private static readonly string imageDirectory;

    /// <summary>
    /// Only the DELIVERY key is ever written, so other order types never get a canvas.
    /// </summary>
    private static Dictionary<OrderType, PrintTemplateCanvasItem> canvasPanelTemplates =
        new Dictionary<OrderType, PrintTemplateCanvasItem>();

    /// <summary>
    /// Creates Assets and then Assets/print before the class is first used, so CanvasToImage can
    /// create files there without checking.
    /// </summary>
    static PrintUtils()
    {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets");
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        imageDirectory = Path.Combine(path, "print");
        if (!Directory.Exists(imageDirectory))
        {
            Directory.CreateDirectory(imageDirectory);
        }
    }

    /// <summary>
    /// Builds and caches the delivery canvas before the first real order by rendering the sample
    /// data to a PNG. Does nothing when no delivery template is configured.
    /// </summary>
    public static void InitPrintTemplate()
    {
        if (UApp.PrintTemplateMap.TryGetValue(OrderType.DELIVERY, out _))
        {
            CreatePrintDeliveryImage(SamplePrintData());
        }
    }

    /// <summary>
    /// Prints the sample label on the station printer, so it can be tested without a real order.
    /// </summary>
    public static void PrintTest()
    {
        PrintDelivery(SamplePrintData());
    }

    /// <summary>
    /// Fixed values shaped like a real delivery, with both times set to the current local time.
    /// BinBarcode also names the PNG, so the sample is saved as 123456789.png.
    /// </summary>
    private static DeliveryOrderCompletePrintData SamplePrintData()
    {
        return new DeliveryOrderCompletePrintData()
        {
            OrderNo = "2023010100000001",
            PrintUser = "testUser",
            Status = "Full",
            CompleteTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            PrintTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            AccountNumber = "123456789",
            StationGroupId = "1",
            Products = "20",
            TotalOfQty = "100",
            BinId = "1",
            BinBarcode = "123456789",
            PrintFlag = "1"
        };
    }

    /// <summary>
    /// Renders the canvas to a PNG named after orderName in the print folder and returns the path.
    /// </summary>
    private static string CanvasToImage(Canvas canvas, string orderName)
    {
        // Brings the tree up to date after the children changed, before its size is read and it is
        // drawn.
        canvas.UpdateLayout();
        // The same bin barcode gives the same file name, so a later label for that bin overwrites
        // the earlier PNG.
        string filePath = Path.Combine(imageDirectory, orderName + ".png");
        // Uses the size from the panel component; the cast drops fractions, e.g. 300.7 becomes 300
        // pixels.
        int width = (int)canvas.Width;
        int height = (int)canvas.Height;
        var size = new PixelSize(width, height);
        // A canvas that was never placed in a window has no TopLevel, so scaling falls back to 1
        // and the DPI is 96. A canvas in a window with 1.5 scaling gets 144.
        var scaling = TopLevel.GetTopLevel(canvas)?.RenderScaling ?? 1;
        var dpiVector = new Vector(96 * scaling, 96 * scaling);
        using var renderBitmap = new RenderTargetBitmap(size, dpiVector);
        // Measures and arranges at the canvas's current size so the render uses settled positions.
        canvas.Measure(canvas.Bounds.Size);
        canvas.Arrange(new Rect(canvas.Bounds.Size));
        // Subpixel text drawn onto the transparent bitmap comes out fully opaque wherever a glyph
        // touches a pixel; grey-scale anti-aliasing keeps the glyph edges partly covered.
        RenderOptions.SetTextRenderingMode(canvas, TextRenderingMode.Antialias);
        renderBitmap.Render(canvas);
        try
        {
            // On macOS and Linux, Avalonia's own encoder writes the file. On any other platform
            // outside Windows, no file is written but the path is still returned, so PrintDelivery
            // finds no file and prints nothing.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) || RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                using (var fs = File.Create(filePath))
                {
                    renderBitmap.Save(fs);
                }
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // On Windows the bitmap is saved to memory, decoded by SkiaSharp and written out
                // again as PNG through Skia's encoder.
                using (var ms = new MemoryStream())
                {
                    renderBitmap.Save(ms);
                    // Rewinds the stream so Skia decodes from the first byte of the PNG just
                    // written.
                    ms.Position = 0;
                    using (var skManagedStream = new SKManagedStream(ms))
                    using (var skBitmap = SKBitmap.Decode(skManagedStream))
                    using (var skImage = SKImage.FromBitmap(skBitmap))
                    using (var fs = File.Create(filePath))
                    {
                        using var skData = skImage.Encode(SKEncodedImageFormat.Png, 90);
                        skData.SaveTo(fs);
                    }
                }
            }

            return filePath;
        }
        catch (Exception ex)
        {
            // A failure in either branch reaches the caller wrapped, with the original error as
            // the inner exception.
            throw new InvalidOperationException("Save image error", ex);
        }
    }

    /// <summary>
    /// Any exception while building, saving or printing ends in a localized error toast and is not
    /// rethrown. Nothing prints when no printer item is configured, when the print service is null,
    /// or when no file exists at the returned path. The empty path returned when no delivery
    /// template exists is one such case.
    /// </summary>
    public static void PrintDelivery(DeliveryOrderCompletePrintData data)
    {
        try
        {
            var filePath = CreatePrintDeliveryImage(data);
            if (File.Exists(filePath))
            {
                using var stream = File.OpenRead(filePath);
                var image = new Bitmap(stream);
                if (ConfigUtils.GetPrinterItem() != null)
                {
                    var printerName = ConfigUtils.GetPrinterItem().PrinterName;
                    WApp.GetPrintService()?.PrintBitmap(image, printerName);
                }
            }
        }
        catch (Exception)
        {
            ToastUtils.ShowError(ResLanguage.Print_error);
        }
    }

    /// <summary>
    /// Returns the PNG path, or an empty string when no delivery canvas has been cached.
    /// </summary>
    private static string CreatePrintDeliveryImage(DeliveryOrderCompletePrintData data)
    {
        // Rebuilds the canvas first if the configured template changed. If the template has been
        // removed from the map, a canvas cached earlier is still used.
        if (UApp.PrintTemplateMap.TryGetValue(OrderType.DELIVERY, out var template))
        {
            LoadDeliveryPrintTemplateFromData(template);
        }

        if (canvasPanelTemplates.TryGetValue(OrderType.DELIVERY, out var templateCanvas))
        {
            // Each public property of the print data becomes a string keyed by its exact property
            // name, with null values turned into an empty string. For example, a component with
            // Bind "BinBarcode" gets the bin barcode. Bind names are matched with case.
            var bindData = new Dictionary<string, string>();
            var props = typeof(DeliveryOrderCompletePrintData).GetProperties();
            foreach (var prop in props)
            {
                var val = prop.GetValue(data)?.ToString() ?? string.Empty;
                bindData.Add(prop.Name, val);
            }

            foreach (var component in templateCanvas.ComponentEntity!)
            {
                if (component.Key is TextBlockCherry textBlockCherry)
                {
                    // Text blocks prefer fixed text: a non-empty Text without '[' is shown as it
                    // is. Only an empty Text, or one containing '[', falls back to the bound
                    // value. If that binding has no match, the reused control keeps the text from
                    // the previous order.
                    if (!string.IsNullOrEmpty(component.Value.Text) && !component.Value.Text.Contains('['))
                    {
                        textBlockCherry.Text = component.Value.Text;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(component.Value.Bind) &&
                            bindData.TryGetValue(component.Value.Bind, out var bindValue))
                        {
                            // Sets both the inner text block and the wrapper's Text so the two
                            // stay in step.
                            textBlockCherry.GetInnerTextBlock().Text = bindValue;
                            textBlockCherry.Text =  bindValue;
                        }
                    }

                    // Refreshes and invalidates layout so the new text is measured before the
                    // canvas is rendered.
                    textBlockCherry.UpdateLayout();
                    textBlockCherry.GetInnerTextBlock().UpdateLayout();
                    textBlockCherry.GetInnerTextBlock().InvalidateArrange();
                    textBlockCherry.GetInnerTextBlock().InvalidateMeasure();
                }
                else if (component.Key is BarcodeCherry barcodeCherry)
                {
                    // Barcodes use the opposite order from text blocks: a matching Bind wins, and
                    // literal Text is used only when no binding matches.
                    if (!string.IsNullOrEmpty(component.Value.Bind) &&
                        bindData.TryGetValue(component.Value.Bind, out var bindValue))
                    {
                        barcodeCherry.Barcode = bindValue;
                    }
                    else if (!string.IsNullOrEmpty(component.Value.Text) && !component.Value.Text.Contains('['))
                    {
                        barcodeCherry.Barcode = component.Value.Text;
                    }

                    barcodeCherry.UpdateLayout();
                    barcodeCherry.InnerImage.UpdateLayout();
                }
                else if (component.Key is ImageCherry imageCherry)
                {
                    // Images use the same bind-first rule, so a bound value is taken as the image
                    // URL.
                    if (!string.IsNullOrEmpty(component.Value.Bind) &&
                        bindData.TryGetValue(component.Value.Bind, out var bindValue))
                    {
                        imageCherry.ImageUrl = bindValue;
                    }
                    else if (!string.IsNullOrEmpty(component.Value.Text) && !component.Value.Text.Contains('['))
                    {
                        imageCherry.ImageUrl = component.Value.Text;
                    }

                    imageCherry.UpdateLayout();
                    imageCherry.InnerImage.UpdateLayout();
                }
                else if (component.Key is QrcodeCherry qrcodeCherry)
                {
                    // QR codes also use the bind-first rule.
                    if (!string.IsNullOrEmpty(component.Value.Bind) &&
                        bindData.TryGetValue(component.Value.Bind, out var bindValue))
                    {
                        qrcodeCherry.Barcode = bindValue;
                    }
                    else if (!string.IsNullOrEmpty(component.Value.Text) && !component.Value.Text.Contains('['))
                    {
                        qrcodeCherry.Barcode = component.Value.Text;
                    }

                    qrcodeCherry.UpdateLayout();
                    qrcodeCherry.InnerImage.UpdateLayout();
                }
            }

            
            // Re-lays out the whole canvas after its children changed, then renders it to a file
            // named after the bin barcode.
            templateCanvas.Canvas!.UpdateLayout();
            templateCanvas.Canvas.InvalidateArrange();
            templateCanvas.Canvas.InvalidateMeasure();
            return CanvasToImage(templateCanvas.Canvas, data.BinBarcode);
        }

        return "";
    }

    /// <summary>
    /// Parses the stored JSON component list and builds the canvas. Later calls do nothing while
    /// the cached canvas was built from the same default template.
    /// </summary>
    private static void LoadDeliveryPrintTemplateFromData(TaskTypeDefaultPrintTemplate template)
    {
        // Rebuilds when nothing is cached or when the cached canvas came from another template.
        // The old canvas and its controls are then replaced.
        if (!canvasPanelTemplates.TryGetValue(OrderType.DELIVERY, out var built) || built.Source != template)
        {
            var templateData = new PrintTemplateData
            {
                TemplateName = template.TemplateName,
                PrintTemplate = template.PrintTemplate,
                Components = new Dictionary<string, PrintTemplateComponentData>(),
                Type = template.TaskType,
                PrintTemplateID = template.PrintTemplateID,
                UpdateTime = Cherry.DateTimeNow
            };
            // Components are keyed by Name, so a later component with a name already seen is
            // dropped and only the first one is drawn. A null parse result leaves the canvas
            // without children.
            var components =
                JsonManage.JsonToObject<List<PrintTemplateComponentData>>(template.PrintTemplate!);
            if (components != null)
            {
                foreach (var item in components)
                {
                    if (!templateData.Components.ContainsKey(item.Name))
                    {
                        templateData.Components.Add(item.Name, item);
                    }
                }
            }


            // BuildDeliveryTemplateCanvas stores the new entry under DELIVERY, which is why the
            // indexer that follows finds it and Source can be set.
            BuildDeliveryTemplateCanvas(templateData);
            canvasPanelTemplates[OrderType.DELIVERY].Source = template;
        }
    }

    /// <summary>
    /// Creates a fresh canvas and cache entry and adds one positioned control per recognised
    /// component. Component names that match no branch are skipped without error.
    /// </summary>
    private static void BuildDeliveryTemplateCanvas(PrintTemplateData templateData)
    {
        var canvas = new Canvas()
        {
            UseLayoutRounding = true
        };
        var templateCanvasItem = new PrintTemplateCanvasItem
        {
            Canvas = canvas,
            ComponentEntity = new Dictionary<Control, PrintTemplateComponentData>()
        };
        foreach (var component in templateData.Components.Values)
        {
            // PanelCherry and Panel only size, tag and name the canvas itself. If there are
            // several, the last one enumerated decides the size.
            if (component.ComponentName.Equals("PanelCherry"))
            {
                canvas.Width = component.Width;
                canvas.Height = component.Height;
                canvas.Tag = component;
                canvas.Name = component.Name;
                continue;
            }

            if (component.ComponentName.Equals("Panel"))
            {
                canvas.Width = component.Width;
                canvas.Height = component.Height;
                canvas.Tag = component;
                canvas.Name = component.Name;
            }
            else if (component.ComponentName.Equals("TextBlockCherry"))
            {
                // Text comes from the component's literal Text here; CreatePrintDeliveryImage
                // replaces it with bound data later.
                var textBlock = new TextBlockCherry()
                {
                    Name = component.Name,
                    Text = component.Text,
                    Width = component.Width,
                    Height = component.Height
                };
                textBlock.GetInnerTextBlock().FontSize = component.FontSize;
                // Black uses the shared brush; any other value goes through Color.Parse, which
                // throws for text it cannot parse.
                if (component.Color == "#000000")
                {
                    textBlock.GetInnerTextBlock().Foreground = Brushes.Black;
                }
                else
                {
                    textBlock.GetInnerTextBlock().Foreground =
                        new ImmutableSolidColorBrush(Avalonia.Media.Color.Parse(component.Color), 1);
                }

                canvas.Children.Add(textBlock);
                // X and Y are the control's left and top offsets inside the canvas.
                Canvas.SetLeft(textBlock, component.X);
                Canvas.SetTop(textBlock, component.Y);
                textBlock.Tag = component;
                templateCanvasItem.ComponentEntity.Add(textBlock, component);
            }
            else if (component.ComponentName.Equals("BarcodeCherry"))
            {
                var barcode = new BarcodeCherry()
                {
                    Name = component.Name,
                    Barcode = component.Text,
                    Width = component.Width,
                    Height = component.Height,
                };
                // The inner image is 5 units smaller than the control in each direction, e.g. a
                // 200 by 80 component gets a 195 by 75 image.
                barcode.InnerImage.Width = component.Width - 5;
                barcode.InnerImage.Height = component.Height - 5;
                canvas.Children.Add(barcode);
                Canvas.SetLeft(barcode, component.X);
                Canvas.SetTop(barcode, component.Y);
                barcode.Tag = component;
                templateCanvasItem.ComponentEntity.Add(barcode, component);
            }
            else if (component.ComponentName.Equals("ImageCherry"))
            {
                var image = new ImageCherry()
                {
                    Name = component.Name,
                    ImageUrl = component.Text,
                    Width = component.Width,
                    Height = component.Height,
                };
                image.InnerImage.Width = component.Width - 5;
                image.InnerImage.Height = component.Height - 5;
                canvas.Children.Add(image);
                Canvas.SetLeft(image, component.X);
                Canvas.SetTop(image, component.Y);
                image.Tag = component;
                templateCanvasItem.ComponentEntity.Add(image, component);
            }
            else if (component.ComponentName.Equals("QrcodeCherry"))
            {
                var qrcode = new QrcodeCherry()
                {
                    Name = component.Name,
                    Barcode = component.Text,
                    Width = component.Width,
                    Height = component.Height,
                };
                qrcode.InnerImage.Width = component.Width - 5;
                qrcode.InnerImage.Height = component.Height - 5;
                canvas.Children.Add(qrcode);
                Canvas.SetLeft(qrcode, component.X);
                Canvas.SetTop(qrcode, component.Y);
                qrcode.Tag = component;
                templateCanvasItem.ComponentEntity.Add(qrcode, component);
            }
        }

        // Lays out the new children once before the canvas is cached.
        canvas.UpdateLayout();
        // A canvas built from another template replaces the cached one.
        canvasPanelTemplates[OrderType.DELIVERY] = templateCanvasItem;
    }
}
