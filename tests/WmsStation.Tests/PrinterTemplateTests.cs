/*
 * Drives the print template designer page in a headless Avalonia window. The test answers as the
 * server through a LoopbackPeer: Next waits for a message of a given type from the app, and Send
 * delivers a reply built by Reply. Choosing an order type asks for that type's templates. Saving
 * sends an add or an update, and the server's acceptance makes the page ask for the list again,
 * which reopens the saved template. Setting a default also refreshes the shared per-order-type
 * default map. The last test instead starts the whole station through its menu and checks the
 * result in the server's own stored templates.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.VisualTree;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ursa.Controls;
using WmsCherry.Component;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsServer.Core;
using WmsStationUI.Pages.Setting;
using WmsStationUI.ViewModels;
using WmsStationUI.ViewModels.Setting;
using WmsStationUI.Views;
using Xunit;

namespace WmsStation.Tests;

/// <summary>
/// The print template designer hosted in a window, with the test playing the server over a
/// loopback WebSocket.
/// </summary>
public class PrinterTemplateTests
{
    /// <summary>
    /// Builds the reply envelope. data is spliced in unquoted, so it must already be JSON (an
    /// object, an array or null). In the $$ raw string, {{...}} interpolates and single braces stay
    /// literal. msgId is always "1" and isZip always 0.
    /// </summary>
    private static string Reply(string messageType, string data, string result = "SUCCESS") =>
        $$"""{"msgId":"1","result":"{{result}}","isZip":0,"messageType":"{{messageType}}","data":{{data}}}""";

    private static async Task<LoopbackPeer> Connect()
    {
        var peer = new LoopbackPeer();
        await peer.ConnectAppAsync();
        // Returns only after NApp reports its WebSocket Open, so each test starts on a connected
        // socket.
        await Station.Until(() => NApp.GetState() == System.Net.WebSockets.WebSocketState.Open);
        return peer;
    }

    /// <summary>The designer page in a window, connected to a new peer.</summary>
    private static async Task<(LoopbackPeer Peer, PrinterTemplate Page, Window Window, PrinterTemplateViewModel ViewModel)> OpenDesigner()
    {
        var peer = await Connect();
        var page = new PrinterTemplate();
        // A fixed 1400 x 900 size gives the designer a fixed layout, which the clicks and drags
        // below rely on when they translate points into window coordinates.
        var window = new Window { Width = 1400, Height = 900, Content = page };
        window.Show();
        // Waiting for IsLoaded ensures the page has its DataContext and named controls before they
        // are looked up.
        await Station.Until(() => page.IsLoaded);
        return (peer, page, window, (PrinterTemplateViewModel)page.DataContext!);
    }

    internal static void Click(Window window, Control control, Point at, RawInputModifiers modifiers = RawInputModifiers.None)
    {
        // TranslatePoint gives null when the control isn't in the window's visual tree, and .Value
        // then throws. The modifiers are also what PrintingTests uses for its Ctrl-clicks.
        var point = control.TranslatePoint(at, window)!.Value;
        window.MouseDown(point, MouseButton.Left, modifiers);
        window.MouseUp(point, MouseButton.Left, modifiers);
    }

    /// <summary>
    /// Presses 10,10 inside the control, moves halfway and then the full distance, and releases
    /// there, so the drag handling sees a move before the release. A component at 100,100 dragged
    /// by 150,180 should end at 250,280.
    /// </summary>
    private static void Drag(Window window, Control control, Point by)
    {
        var point = control.TranslatePoint(new Point(10, 10), window)!.Value;
        window.MouseDown(point, MouseButton.Left);
        window.MouseMove(point + by / 2);
        window.MouseMove(point + by);
        window.MouseUp(point + by, MouseButton.Left);
    }

    private static void Type(Window window, TextBox box, string text)
    {
        // Clicks first and asserts focus, then sets Text directly rather than sending key presses.
        Click(window, box, new Point(5, 5));
        Assert.True(box.IsFocused);
        box.Text = text;
    }

    [AvaloniaFact]
    public async Task DesignedTemplateIsSavedWithItsComponentsAndOpensAgainAsSaved()
    {
        var (peer, page, window, viewModel) = await OpenDesigner();
        using var _ = peer;
        T Find<T>(string name) where T : Control => page.FindControl<T>(name)!;

        // Choose an order type: its templates are asked for.
        Find<ComboBox>("ComboBoxOrderTypeList").SelectedItem = OrderType.DELIVERY;
        // The GET request carries the order type as a bare string in data.
        Assert.Equal("DELIVERY", (string)JObject.Parse(await peer.Next("WMS_PRINT_TEMPLATE_GET"))["data"]!);
        // An empty list with default 0. Once it is handled, the add button is enabled.
        await peer.Send(Reply("WMS_PRINT_TEMPLATE_GET", """{"TaskType":"DELIVERY","PrintTemplateList":[],"DefaultPrintTemplateId":0}"""));
        Assert.True(Find<IconButton>("IconButtonAddTemplate").IsEnabled);

        // Create a template and add a text, a barcode and a QR code (each lands at 100,100).
        viewModel.AddTemplateCommand.Execute(null);
        foreach (var name in new[] { "IconButtonText", "IconButtonBarcode", "IconButtonQrcode" })
        {
            Find<IconButton>(name).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
        var canvas = Find<Canvas>("CanvasPanelTemplate");
        var text = canvas.Children.OfType<TextBlockCherry>().Single();
        var barcode = canvas.Children.OfType<BarcodeCherry>().Single();
        var qrcode = canvas.Children.OfType<QrcodeCherry>().Single();
        // The new children need bounds before Drag can translate points inside them.
        window.UpdateLayout();

        // Move the QR code and the barcode by dragging, the text by typing its position.
        Drag(window, qrcode, new Point(150, 180));
        Drag(window, barcode, new Point(-90, 150));
        // 100 + 150 = 250 and 100 + 180 = 280. For the barcode, 100 - 90 = 10 and 100 + 150 = 250.
        Assert.Equal((250d, 280d), (Canvas.GetLeft(qrcode), Canvas.GetTop(qrcode)));
        Assert.Equal((10d, 250d), (Canvas.GetLeft(barcode), Canvas.GetTop(barcode)));

        // The barcode is bound to a field.
        Click(window, barcode, new Point(20, 20));
        Find<RadioButton>("RadioButtonBind").IsChecked = true;
        Find<ComboBox>("TextLabelBind").SelectedItem = nameof(DeliveryOrderCompletePrintData.BinBarcode);

        // The text: selected, coloured, resized, given fixed text, moved by its X and Y boxes.
        Click(window, text, new Point(10, 10));
        // Selecting the text fills the X box with its left position, still 100.
        Assert.Equal("100", Find<TextBox>("TextBoxPanelX").Text);
        Find<ColorPicker>("ColorPickerTemplate").Color = Colors.Red;
        Type(window, Find<TextBox>("TextBoxPanelWidth"), "150");
        Type(window, Find<TextBox>("TextLabelText"), "Packed by");
        Type(window, Find<TextBox>("TextBoxPanelX"), "20");
        // A lone minus sign is typed before 30, and the saved Y of 30 shows that a box briefly
        // holding a non-number still ends up with the right value.
        Type(window, Find<TextBox>("TextBoxPanelY"), "-");
        Type(window, Find<TextBox>("TextBoxPanelY"), "30");
        Type(window, Find<TextBox>("TextBoxTemplateName"), "Bin label");

        // Save with a real click, so the page's Click runs before the command.
        window.UpdateLayout();
        // Layout is updated just before, so the save button has bounds at 20,10.
        Click(window, Find<IconButton>("IconButtonSaveTemplate"), new Point(20, 10));
        var sent = JObject.Parse(await peer.Next("WMS_PRINT_TEMPLATE_ADD"))["data"]!;
        Assert.Equal("DELIVERY", (string)sent["Type"]!);
        Assert.Equal("Bin label", (string)sent["TemplateName"]!);
        // ID 0 marks a new template, which is why the message is an ADD and not an UPDATE.
        Assert.Equal(0, (int)sent["PrintTemplateID"]!);
        // PrintTemplate is a JSON string nested in data.
        var body = (string)sent["PrintTemplate"]!;
        // It is keyed by ComponentName, which works only because each kind appears once:
        // ToDictionary throws on a duplicate key.
        var saved = JsonConvert.DeserializeObject<List<PrintTemplateComponentData>>(body)!.ToDictionary(c => c.ComponentName);
        // Width is the typed 150, X and Y the typed 20 and 30. The height of 30 was never edited.
        Assert.Equal((20d, 30d, 150d, 30d), (saved["TextBlockCherry"].X, saved["TextBlockCherry"].Y, saved["TextBlockCherry"].Width, saved["TextBlockCherry"].Height));
        Assert.Equal(Colors.Red, Color.Parse(saved["TextBlockCherry"].Color));
        Assert.Equal("Packed by", saved["TextBlockCherry"].Text);
        // The barcode keeps 300 x 100 and the QR code 100 x 100, since only their positions were
        // changed. The panel is 300 x 400.
        Assert.Equal((10d, 250d, 300d, 100d), (saved["BarcodeCherry"].X, saved["BarcodeCherry"].Y, saved["BarcodeCherry"].Width, saved["BarcodeCherry"].Height));
        Assert.Equal("BinBarcode", saved["BarcodeCherry"].Bind);
        Assert.Equal((250d, 280d, 100d, 100d), (saved["QrcodeCherry"].X, saved["QrcodeCherry"].Y, saved["QrcodeCherry"].Width, saved["QrcodeCherry"].Height));
        Assert.Equal((300d, 400d), (saved["Panel"].Width, saved["Panel"].Height));

        // The server accepts it; the list is asked for again and the saved template opens from it.
        await peer.Send(Reply("WMS_PRINT_TEMPLATE_ADD", "null"));
        Assert.Equal("DELIVERY", (string)JObject.Parse(await peer.Next("WMS_PRINT_TEMPLATE_GET"))["data"]!);
        // The saved body is sent back unchanged under server-assigned ID 7, so whatever reloads is
        // exactly what was saved.
        var item = new { PrintTemplateID = 7, Type = "DELIVERY", TemplateName = "Bin label", PrintTemplate = body, UpdateTime = "2026-01-01 00:00:00" };
        await peer.Send(Reply("WMS_PRINT_TEMPLATE_GET",
            JsonConvert.SerializeObject(new { TaskType = "DELIVERY", PrintTemplateList = new[] { item }, DefaultPrintTemplateId = 0 })));
        // Waits until the template with ID 7 has been opened from the reply.
        await Station.Until(() => viewModel.PrintTemplateData.PrintTemplateID == 7);

        Assert.True(viewModel.IsTemplateSelected);
        Assert.True(Find<IconButton>("IconButtonEditTemplate").IsEnabled);
        Assert.True(Find<IconButton>("IconButtonText").IsEnabled);
        var loadedText = canvas.Children.OfType<TextBlockCherry>().Single();
        var loadedBarcode = canvas.Children.OfType<BarcodeCherry>().Single();
        var loadedQrcode = canvas.Children.OfType<QrcodeCherry>().Single();
        // The canvas is rebuilt with new controls, not the ones that were edited.
        Assert.NotSame(text, loadedText);
        Assert.Equal((20d, 30d, 150d), (Canvas.GetLeft(loadedText), Canvas.GetTop(loadedText), loadedText.Width));
        // The colour is read back from the foreground brush of the component's inner TextBlock.
        Assert.Equal(Colors.Red, ((ImmutableSolidColorBrush)loadedText.GetInnerTextBlock().Foreground!).Color);
        Assert.Equal("Packed by", loadedText.Text);
        Assert.Equal((10d, 250d), (Canvas.GetLeft(loadedBarcode), Canvas.GetTop(loadedBarcode)));
        // The bound field travels in the control's Tag as its component data.
        Assert.Equal("BinBarcode", ((PrintTemplateComponentData)loadedBarcode.Tag!).Bind);
        Assert.Equal((250d, 280d, 100d), (Canvas.GetLeft(loadedQrcode), Canvas.GetTop(loadedQrcode), loadedQrcode.Height));
        Assert.Equal("Bin label", viewModel.TemplateName);
        // The text chosen before the save went with the old canvas: Delete now removes nothing.
        Find<IconButton>("IconButtonDelete").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.Contains(loadedText.Name!, viewModel.PrintTemplateData.Components.Keys);

        // A deleted component is gone from the saved template.
        Click(window, loadedQrcode, new Point(20, 20));
        Find<IconButton>("IconButtonDelete").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.DoesNotContain(loadedQrcode.Name!, viewModel.PrintTemplateData.Components.Keys);
        window.UpdateLayout();
        // The template now has ID 7, so this save goes out as an UPDATE.
        Click(window, Find<IconButton>("IconButtonSaveTemplate"), new Point(20, 10));
        var update = JObject.Parse(await peer.Next("WMS_PRINT_TEMPLATE_UPDATE"))["data"]!;
        Assert.Equal(7, (int)update["PrintTemplateID"]!);
        // A plain substring check: the name appears nowhere in the updated JSON.
        Assert.DoesNotContain("QrcodeCherry", (string)update["PrintTemplate"]!);
        window.Close();
    }

    [AvaloniaFact]
    public async Task NewDefaultRefillsTheDefaultTemplatesAndDeletingClosesTheTemplate()
    {
        var (peer, page, window, viewModel) = await OpenDesigner();
        using var _ = peer;
        // One RECEIVE template with ID 5, holding a 300 x 200 panel and one bound text.
        // DefaultPrintTemplateId 2 matches no template in the list.
        const string list = """{"TaskType":"RECEIVE","PrintTemplateList":[{"PrintTemplateID":5,"Type":"RECEIVE","TemplateName":"Small","PrintTemplate":"[{\"ComponentName\":\"Panel\",\"Name\":\"PanelCanvas\",\"Width\":300,\"Height\":200,\"Color\":\"#FFFFFF\"},{\"ComponentName\":\"TextBlockCherry\",\"Name\":\"t1\",\"Text\":\"[OrderNo]\",\"Bind\":\"OrderNo\",\"Width\":200,\"Height\":30,\"X\":10,\"Y\":10,\"Color\":\"#000000\",\"FontSize\":14}]"}],"DefaultPrintTemplateId":2}""";

        page.FindControl<ComboBox>("ComboBoxOrderTypeList")!.SelectedItem = OrderType.RECEIVE;
        await peer.Next("WMS_PRINT_TEMPLATE_GET");
        await peer.Send(Reply("WMS_PRINT_TEMPLATE_GET", list));
        await Station.Until(() => viewModel.TemplateList.Count == 1);
        // Selecting the template draws its components: one text block.
        viewModel.SelectedTemplate = viewModel.TemplateList[0];
        Assert.True(viewModel.IsTemplateSelected);
        Assert.Single(page.FindControl<Canvas>("CanvasPanelTemplate")!.Children.OfType<TextBlockCherry>());

        viewModel.SetAsDefaultPrinterCommand.Execute(null);
        // The request names the task type of the selected template and its ID.
        var request = JObject.Parse(await peer.Next("DELIVERY_PRINT_TEMPLATE_SET_DEFAULT"))["data"]!;
        Assert.Equal(("RECEIVE", 5), ((string)request["TaskType"]!, (int)request["PrintTemplateId"]!));
        await peer.Send(Reply("DELIVERY_PRINT_TEMPLATE_SET_DEFAULT", "null"));
        // After the server accepts, the app asks again for the template list and for the default
        // templates of every task type.
        await peer.Next("WMS_PRINT_TEMPLATE_GET");
        await peer.Next("SERVER_USER_TASK_TYPE_DEFAULT_PRINT_TEMPLATE_LIST");
        // The reply holds a RECEIVE entry and one with task type UNKNOWN.
        await peer.Send(Reply("SERVER_USER_TASK_TYPE_DEFAULT_PRINT_TEMPLATE_LIST",
            """[{"TaskTypeID":1,"TaskType":"RECEIVE","PrintTemplateID":5,"TemplateName":"Small","PrintTemplate":"[]"},{"TaskType":"UNKNOWN","PrintTemplateID":9}]"""));
        // PrintTemplateMap is reached through the type, so its contents are shared by every test
        // in the process.
        await Station.Until(() => UApp.PrintTemplateMap.TryGetValue(OrderType.RECEIVE, out var t) && t.PrintTemplateID == 5);
        // Only RECEIVE ends up in the map, so the entry with an unknown task type is not added.
        Assert.Single(UApp.PrintTemplateMap);

        viewModel.DeleteTemplateCommand.Execute(null);
        // The delete request carries the selected template's ID, 5.
        Assert.Equal(5, (int)JObject.Parse(await peer.Next("WMS_PRINT_TEMPLATE_DELETE"))["data"]!["PrintTemplateID"]!);
        await peer.Send(Reply("WMS_PRINT_TEMPLATE_DELETE", "null"));
        await peer.Next("WMS_PRINT_TEMPLATE_GET");
        // An empty list after the delete closes the template: the canvas is emptied and save is
        // disabled.
        await peer.Send(Reply("WMS_PRINT_TEMPLATE_GET", """{"TaskType":"RECEIVE","PrintTemplateList":[],"DefaultPrintTemplateId":0}"""));
        await Station.Until(() => !viewModel.IsTemplateSelected);
        Assert.Empty(page.FindControl<Canvas>("CanvasPanelTemplate")!.Children);
        Assert.False(page.FindControl<IconButton>("IconButtonSaveTemplate")!.IsEnabled);
        window.Close();
    }

    [AvaloniaFact]
    public async Task MenuOpensTheDesignerAndTheStandInKeepsWhatItDoes()
    {
        // Starts the station app together with its server, whose stored templates the test reads
        // directly instead of through a peer.
        await using var station = await Station.StartAsync(deviceActive: true);
        station.Window.Width = 1400;
        station.Window.Height = 900;
        await StationTests.Login(await StationTests.LoginPage(station), "admin", "admin123");
        var view = await station.PageIs<MainView>();
        var main = (MainViewViewModel)view.DataContext!;
        // Opens the designer through its menu entry, found by key.
        main.Menus.MenuItems.SelectMany(m => m.Children).First(m => m.Key == "PrinterTemplate").ActivateCommand.Execute(null);
        await Station.Until(() => view.GetVisualDescendants().OfType<PrinterTemplate>().Any(p => p.IsLoaded));
        var page = view.GetVisualDescendants().OfType<PrinterTemplate>().First();
        var viewModel = (PrinterTemplateViewModel)page.DataContext!;
        var canvas = page.FindControl<Canvas>("CanvasPanelTemplate")!;

        page.FindControl<ComboBox>("ComboBoxOrderTypeList")!.SelectedItem = OrderType.DELIVERY;
        // The server holds two DELIVERY templates. The wait ensures both are listed before one is
        // picked.
        await Station.Until(() => viewModel.TemplateList.Count == 2);
        viewModel.SelectedTemplate = viewModel.TemplateList.First(t => t.PrintTemplateID == 1);
        // Template 1 draws five children on the canvas.
        Assert.Equal(5, canvas.Children.Count);
        viewModel.EditTemplateCommand.Execute(null);
        page.FindControl<IconButton>("IconButtonQrcode")!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        station.Window.UpdateLayout();
        Click(station.Window, page.FindControl<IconButton>("IconButtonSaveTemplate")!, new Point(20, 10));
        // Polls the server's stored copy of template 1 until the saved JSON contains the added QR
        // code.
        await Station.Until(() => station.Server.State.PrintTemplates.First(t => t.PrintTemplateID == 1).PrintTemplate.Contains("QrcodeCherry"));
        // The 300 x 200 label keeps its size, and the saved default is what the next label is drawn from.
        var panels = JsonConvert.DeserializeObject<List<PrintTemplateComponentData>>(station.Server.State.PrintTemplates.First(t => t.PrintTemplateID == 1).PrintTemplate)!
            .Where(c => c.ComponentName.StartsWith("Panel")).ToList();
        // Exactly one component is named "Panel", and every component whose name starts with Panel
        // keeps 300 x 200.
        Assert.Single(panels, c => c.ComponentName == "Panel");
        Assert.All(panels, c => Assert.Equal((300d, 200d), (c.Width, c.Height)));
        // The default map for DELIVERY must come to hold the edited JSON as well.
        await Station.Until(() => UApp.PrintTemplateMap.TryGetValue(OrderType.DELIVERY, out var d) && d.PrintTemplate!.Contains("QrcodeCherry"));
        // The page also has to reload: the canvas shows the QR code, and the selected template
        // holds the new JSON.
        await Station.Until(() => canvas.Children.OfType<QrcodeCherry>().Any() && viewModel.SelectedTemplate?.PrintTemplate?.Contains("QrcodeCherry") == true);
        Assert.True(page.FindControl<IconButton>("IconButtonText")!.IsEnabled);

        viewModel.SelectedTemplate = viewModel.TemplateList.First(t => t.PrintTemplateID == 4);
        viewModel.SetAsDefaultPrinterCommand.Execute(null);
        // Setting template 4 as default replaces the DELIVERY entry in the shared map.
        await Station.Until(() => UApp.PrintTemplateMap.TryGetValue(OrderType.DELIVERY, out var d) && d.PrintTemplateID == 4);

        viewModel.AddTemplateCommand.Execute(null);
        viewModel.TemplateName = "Bin label";
        viewModel.SaveTemplateCommand.Execute(null);
        // The server gives the new template an ID above 4, and the list grows to three.
        await Station.Until(() => viewModel.PrintTemplateData.PrintTemplateID > 4 && viewModel.TemplateList.Count == 3);
        viewModel.DeleteTemplateCommand.Execute(null);
        // Deleting it shrinks the list back to two and closes the template. The server no longer
        // stores it either.
        await Station.Until(() => viewModel.TemplateList.Count == 2 && !viewModel.IsTemplateSelected);
        Assert.DoesNotContain(station.Server.State.PrintTemplates, t => t.TemplateName == "Bin label");
    }
}
