using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Threading;
using NLog;
using WmsCherry.Component;
using WmsCircle.DataPack;
using WmsCircle.DataPack.System;
using WmsCircle.Entity;
using WmsCircle.Entity.QueryPack;
using WmsCircle.Utils;
using WmsServer;
using WmsServer.Business;
using WmsServer.DAO;
using WmsServer.Utils;
using WmsStationUI.ViewModels.Setting;
using WmsStationUI.Views;
using Ursa.Common;

namespace WmsStationUI.Pages.Setting;

public partial class PrinterTemplate : UserControl
{
    private void TextLabelBind_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count > 0 && _currentClickObj != null)
        {
            // Only elements carrying component data in Tag can be bound; others ignore the
            // selection.
            if ((_currentClickObj as Border)!.Tag != null)
            {
                var comData = ((Border)_currentClickObj).Tag as PrintTemplateComponentData;
                comData!.Bind = e.AddedItems[0].ToString();
                if (_currentClickObj is TextBlockCherry tc)
                {
                    // A bound text element shows its binding name in brackets, e.g. "[OrderNo]",
                    // and that text is stored back into the template.
                    tc.Text = "[" + comData.Bind + "]";
                    comData.Text = tc.Text;
                }
            }
        }
    }

    private void SelectingItemsControl_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count > 0)
        {
            ViewModel.SelectingItemsControlChanged(e.AddedItems[0] as PrintTemplateItem);
        }
    }

    /// <summary>
    /// 点击保存模板按钮
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void IconButtonSaveTemplate_OnClick(object? sender, RoutedEventArgs e)
    {
        // With an empty canvas nothing is written, including the panel size.
        if (CanvasPanelTemplate.Children.Count > 0)
        {
            var printTemplateData = ViewModel.PrintTemplateData;
            foreach (Control item in CanvasPanelTemplate.Children)
            {
                if (item is not ScrollViewer)
                {
                    // Every canvas child except the ScrollViewer is cast to Border directly, so
                    // any other control type added to the canvas would throw here.
                    var borderItem = (Border)item;
                    // Children are matched to template components by control Name; a Border whose
                    // name has no component entry keeps no saved position.
                    if (printTemplateData.Components.TryGetValue(borderItem.Name, out var templateComponent))
                    {
                        // Position comes from the Canvas attached properties, so it is relative to
                        // the template canvas, not the window.
                        templateComponent.X = Canvas.GetLeft(borderItem);
                        templateComponent.Y = Canvas.GetTop(borderItem);
                        templateComponent.Width = borderItem.Width;
                        templateComponent.Height = borderItem.Height;
                    }
                }
            }

            // The "Panel" entry holds the canvas size rather than an element; if it is missing, a
            // default 300 x 400 entry with font size 12 is added instead of the current size.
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

    private void IconButtonPrinterTest_OnClick(object? sender, RoutedEventArgs e)
    {
        // Fixed sample values let the printer be tested without a real order.
        var printData = new DeliveryOrderCompletePrintData()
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
        PrintUtils.PrintDelivery(printData);
    }
    
}
