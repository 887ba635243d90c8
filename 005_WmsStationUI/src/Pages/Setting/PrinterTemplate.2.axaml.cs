using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Immutable;
using WmsCherry.Component;
using WmsLocalization.Assets;
using WmsCircle;
using WmsCircle.Entity;
using MouseButton = Avalonia.Input.MouseButton;
using TextBox = Avalonia.Controls.TextBox;

namespace WmsStationUI.Pages.Setting;

public partial class PrinterTemplate : UserControl
{
    /// <summary>
    /// Creates or refreshes the template entry for an element, keyed by the element's Name. On
    /// first sight it adds a default entry and keeps the same object in border.Tag, so later edits
    /// through Tag change the entry stored in Components. Position and size are cut to whole
    /// numbers, so a Left of 100.7 is stored as 100.
    /// </summary>
    public void PrintTemplateComponentData(Border border)
    {
        var printTemplateData = this.ViewModel.PrintTemplateData;
        // An element already in Components is never re-added, so calling this again for the same
        // Name only refreshes the stored values below.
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

        // Runs for both new and existing entries, copying the element's current size, position and
        // content into the stored data.
        if (printTemplateData.Components.TryGetValue(border.Name, out var printTemplateComponentData))
        {
            printTemplateComponentData.Width = (int)border.Width;
            printTemplateComponentData.Height = (int)border.Height;
            printTemplateComponentData.X = (int)Canvas.GetLeft(border);
            printTemplateComponentData.Y = (int)Canvas.GetTop(border);

            if (border is TextBlockCherry textBlockCherry)
            {
                var textBlockCherry1 = border as TextBlockCherry;
                printTemplateComponentData.Text = textBlockCherry1.Text;
                // The colour is stored as the brush's ToString() text, so its format depends on
                // the brush type the inner text block holds.
                printTemplateComponentData.Color = textBlockCherry1.GetInnerTextBlock().Foreground.ToString();
                printTemplateComponentData.FontSize = (int)textBlockCherry1.GetInnerTextBlock().FontSize;
            }
            else if (border is BarcodeCherry barcodeCherry)
            {
                var barcodeCherry1 = border as BarcodeCherry;
                printTemplateComponentData.Text = barcodeCherry1.Barcode;
            }
            else if (border is ImageCherry imageCherry)
            {
                var imageCherry1 = border as ImageCherry;
                printTemplateComponentData.Text = imageCherry1.ImageUrl;
            }
            else if (border is QrcodeCherry qrcodeCherry)
            {
                var qrcodeCherry1 = border as QrcodeCherry;
                printTemplateComponentData.Text = qrcodeCherry1.Barcode;
            }
        }
    }

    private void ButtonTemplateComponent_OnClick(object sender, RoutedEventArgs e)
    {
        var btn = (Ursa.Controls.IconButton)sender;
        // Buttons are told apart by their localized caption, so each branch only matches when the
        // button content equals the current language's resource text.
        if (btn.Content.Equals(ResLanguage.Text))
        {
            // Every new element starts at (100, 100) with the same pointer handlers. It has to be
            // on the canvas and positioned before PrintTemplateComponentData reads its Left, Top,
            // Width and Height.
            var textBlock = new TextBlockCherry
            {
                Text = "Un bind data",
                Width = 100,
                Height = 30,
            };
            textBlock.Click += PanelTemplate_OnClick;
            textBlock.MouseDown += TextBlock_PointerPressed;
            textBlock.MouseMove += TextBlock_PointerMoved;
            textBlock.MouseUp += TextBlock_PointerReleased;
            CanvasPanelTemplate.Children.Add(textBlock);
            Canvas.SetLeft(textBlock, 100);
            Canvas.SetTop(textBlock, 100);
            PrintTemplateComponentData(textBlock);
        }
        else if (btn.Content.Equals(ResLanguage.Image))
        {
            var imageCherry = new ImageCherry();
            imageCherry.Click += PanelTemplate_OnClick;
            imageCherry.MouseDown += TextBlock_PointerPressed;
            imageCherry.MouseMove += TextBlock_PointerMoved;
            imageCherry.MouseUp += TextBlock_PointerReleased;
            imageCherry.ImageUrl = "avares://WmsStationUI/Assets/welletra_logo.png";
            CanvasPanelTemplate.Children.Add(imageCherry);
            Canvas.SetLeft(imageCherry, 100);
            Canvas.SetTop(imageCherry, 100);
            PrintTemplateComponentData(imageCherry);
        }
        else if (btn.Content.Equals(ResLanguage.Barcode))
        {
            var barcodeCherry = new BarcodeCherry();
            barcodeCherry.Barcode = "1234567890";
            barcodeCherry.Click += PanelTemplate_OnClick;
            barcodeCherry.MouseDown += TextBlock_PointerPressed;
            barcodeCherry.MouseMove += TextBlock_PointerMoved;
            barcodeCherry.MouseUp += TextBlock_PointerReleased;
            CanvasPanelTemplate.Children.Add(barcodeCherry);
            Canvas.SetLeft(barcodeCherry, 100);
            Canvas.SetTop(barcodeCherry, 100);
            PrintTemplateComponentData(barcodeCherry);
        }
        else if (btn.Content.Equals(ResLanguage.Qrcode))
        {
            var qrcodeCherry = new QrcodeCherry();
            qrcodeCherry.Barcode = "1234567890";
            qrcodeCherry.Click += PanelTemplate_OnClick;
            qrcodeCherry.MouseDown += TextBlock_PointerPressed;
            qrcodeCherry.MouseMove += TextBlock_PointerMoved;
            qrcodeCherry.MouseUp += TextBlock_PointerReleased;
            CanvasPanelTemplate.Children.Add(qrcodeCherry);
            Canvas.SetLeft(qrcodeCherry, 100);
            Canvas.SetTop(qrcodeCherry, 100);
            PrintTemplateComponentData(qrcodeCherry);
        }
        else if (btn.Content.Equals(ResLanguage.Delete))
        {
            // Delete does nothing while no element has been selected.
            if (_currentClickObj == null)
            {
                return;
            }
            // Any element selected through PanelTemplate_OnClick is a Border-derived element, so
            // the cast holds for every type added on this page.
            Border obj = (Border)_currentClickObj;
            CanvasPanelTemplate.Children.Remove(obj);
            
            // 从 ViewModel 中移除组件数据
            var printTemplateData = this.ViewModel.CreatePrintTemplate();
            printTemplateData.Components.Remove(obj.Name);
        }
    }

    private void TextBlock_PointerReleased(object sender, MouseUpEventArgs e)
    {
        // Dragging stops only when the left button is released.
        if (e.Args.InitialPressMouseButton == MouseButton.Left)
        {
            _isDragging = false;
        }
    }

    private void TextBlock_PointerMoved(object sender, MouseMoveEventArgs e)
    {
        // Dragging only changes the on-screen position. The stored X and Y stay as they are until
        // PrintTemplateComponentData runs again or the X and Y boxes are edited.
        if (_isDragging)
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

            // The position is taken relative to the element being moved. Because the element moves
            // each step, the new point is stored as the next start point, so each move adds only
            // the change since the last event. A pointer 5 units right of the start shifts Left by
            // 5.
            var currentPoint = e.Args.GetPosition(control);
            var deltaX = currentPoint.X - _startPoint.X;
            var deltaY = currentPoint.Y - _startPoint.Y;

            // Canvas.GetLeft returns NaN when Left has never been set. Every element added here is
            // given Left and Top first.
            var newLeft = Canvas.GetLeft(control) + deltaX;
            var newTop = Canvas.GetTop(control) + deltaY;

            Canvas.SetLeft(control, newLeft);
            Canvas.SetTop(control, newTop);

            _startPoint = currentPoint;
        }
    }

    private void TextBlock_PointerPressed(object sender, MouseDownEventArgs e)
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

        // A drag starts only on a left-button press. Other buttons leave the dragging flag and
        // start point unchanged.
        if (e.Args.GetCurrentPoint(control).Properties.PointerUpdateKind == PointerUpdateKind.LeftButtonPressed)
        {
            _startPoint = e.Args.GetPosition(control);
            _isDragging = true;
        }
    }

    /// <summary>
    /// Selects the clicked element and fills the property panel from it. The fields are reset to
    /// zero first so no values from the last selection remain for types that do not set them.
    /// </summary>
    private void PanelTemplate_OnClick(object sender, RoutedEventArgs e)
    {
        _currentClickObj = sender;
        
        TextBoxPanelWidth.Text = "0";
        TextBoxPanelHeight.Text = "0";
        TextBoxPanelX.Text = "0";
        TextBoxPanelY.Text = "0";
        // Font size 2 stays below the threshold of 10 checked in
        // FontChangedNumericByteUpDown_OnValueChanged, so a non-text selection does not trigger
        // the width and font change.
        FontChangedNumericByteUpDown.Value = 2;
        
        if (sender is PanelCherry)
        {
            var panel = (PanelCherry)sender;
            TextBoxPanelWidth.Text = panel.Width.ToString();
            TextBoxPanelHeight.Text = panel.Height.ToString();
            TextBoxPanelX.Text = Canvas.GetLeft(panel).ToString();
            TextBoxPanelY.Text = Canvas.GetTop(panel).ToString();
            // Only a solid immutable brush can be shown in the colour picker. For a panel with any
            // other background the picker keeps its previous colour, while a text element falls
            // back to black.
            var brush = panel.GetInnerPanel().Background as ImmutableSolidColorBrush;
            if (brush != null)
            {
                this.ColorPickerTemplate.Color = brush.Color;
            }
            TextBlockCherryId.Text = panel.Name;
        }
        else if (sender is TextBlockCherry)
        {
            var textBlockCherry = (TextBlockCherry)sender;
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
                this.ColorPickerTemplate.Color = Avalonia.Media.Colors.Black;
            }
            // The font size is cut to a byte for the numeric control, so a size of 12.6 is shown
            // as 12.
            FontChangedNumericByteUpDown.Value = (byte)textBlockCherry.GetInnerTextBlock().FontSize;
            TextBlockCherryId.Text = textBlockCherry.Name;
            var printTemplateComponentData = textBlockCherry.Tag as PrintTemplateComponentData;
            if (printTemplateComponentData != null)
            {
                // A non-empty Bind means the element is bound to a data field, so the field
                // chooser is shown. Otherwise the fixed text is shown for editing.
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
        else if (sender is BarcodeCherry)
        {
            var barcodeCherry = (BarcodeCherry)sender;
            TextBoxPanelWidth.Text = barcodeCherry.Width.ToString();
            TextBoxPanelHeight.Text = barcodeCherry.Height.ToString();
            TextBoxPanelX.Text = Canvas.GetLeft(barcodeCherry).ToString();
            TextBoxPanelY.Text = Canvas.GetTop(barcodeCherry).ToString();
            TextBlockCherryId.Text = barcodeCherry.Name;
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
        else if (sender is QrcodeCherry)
        {
            var qrcodeCherry = (QrcodeCherry)sender;
            TextBoxPanelWidth.Text = qrcodeCherry.Width.ToString();
            TextBoxPanelHeight.Text = qrcodeCherry.Height.ToString();
            TextBoxPanelX.Text = Canvas.GetLeft(qrcodeCherry).ToString();
            TextBoxPanelY.Text = Canvas.GetTop(qrcodeCherry).ToString();
            TextBlockCherryId.Text = qrcodeCherry.Name;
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
        else if (sender is ImageCherry)
        {
            var imageCherry = (ImageCherry)sender;
            TextBoxPanelWidth.Text = imageCherry.Width.ToString();
            TextBoxPanelHeight.Text = imageCherry.Height.ToString();
            TextBoxPanelX.Text = Canvas.GetLeft(imageCherry).ToString();
            TextBoxPanelY.Text = Canvas.GetTop(imageCherry).ToString();
            TextBlockCherryId.Text = imageCherry.Name;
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

    private void BorderPanelTemplate_OnPointerReleased(object sender, PointerReleasedEventArgs e)
    {
        if (e.InitialPressMouseButton == MouseButton.Left)
        {
            // 在空白页，隐藏Panel参数内容
            PanelTemplate.OnLostFocus();
        }
    }

    private void TextBoxPanelX_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // Only user edits in a focused box apply. Text set by PanelTemplate_OnClick while filling
        // the panel is ignored.
        if (!((TextBox)sender).IsFocused)
        {
            return;
        }
        if (string.IsNullOrEmpty(TextBoxPanelX.Text))
        {
            return;
        }
        // Assumes an element has been selected. If none has, control is null when it is
        // positioned.
        var control = (Border)_currentClickObj;
        // double.Parse throws on text that is not a number, such as "-" or "1a", while the user is
        // still typing.
        var x = double.Parse(TextBoxPanelX.Text);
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
        var y = double.Parse(TextBoxPanelY.Text);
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
    /// Only changes made through the focused control apply, not the value set while filling the
    /// panel on selection.
    /// </summary>
    private void FontChangedNumericByteUpDown_OnValueChanged(object sender, Ursa.Controls.ValueChangedEventArgs<byte> e)
    {
        if (!FontChangedNumericByteUpDown.IsFocused && !FontChangedNumericByteUpDown.IsKeyboardFocusWithin)
        {
            return;
        }
        // Values below 10 on either side are skipped. That covers the reset value 2 set on
        // selection, so the first change away from it is ignored.
        if (e.NewValue < 10 || e.OldValue < 10)
        {
            return;
        }
        if (_currentClickObj is TextBlockCherry)
        {
            var textBlockCherry = (TextBlockCherry)_currentClickObj;
            if (e.NewValue != null && e.OldValue != null)
            {
                // Each step in font size changes the element's width by 10. Going from 12 to 15
                // widens it by 30, and going from 15 to 12 narrows it by 30.
                var temp = e.NewValue - e.OldValue;
                if (temp > 0)
                {
                    textBlockCherry.Width += temp.Value * 10;
                }
                else if (temp < 0)
                {
                    temp = -temp;
                    textBlockCherry.Width -= temp.Value * 10;
                }

                TextBoxPanelWidth.Text = textBlockCherry.Width.ToString();
                textBlockCherry.GetInnerTextBlock().FontSize = (double)e.NewValue;
                
                // A direct cast is used here, so this expects every text element to carry its
                // template data in Tag.
                var templateComponentData = (PrintTemplateComponentData)textBlockCherry.Tag;
                templateComponentData.FontSize = (int)e.NewValue;
            }
        }
    }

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
    /// Writes the typed text both to the stored template data and to the element's shown content.
    /// For images it is used as the image URL, and for barcodes and QR codes as the encoded value.
    /// </summary>
    private void TextLabelText_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        var textBox = (TextBox)sender;
        if (!textBox.IsFocused)
        {
            return;
        }
        // An empty box is not applied, so clearing the box leaves the last non-empty text in
        // place.
        if (string.IsNullOrEmpty(textBox.Text))
        {
            return;
        }
        if (_currentClickObj is TextBlockCherry)
        {
            TextBlockCherry textBlockCherry = (TextBlockCherry)_currentClickObj;
            var printTemplateComponentData = textBlockCherry.Tag as PrintTemplateComponentData;
            // Tag is read with 'as' but used without a null check, so this expects the element to
            // have been through PrintTemplateComponentData.
            printTemplateComponentData.Text = textBox.Text;
            textBlockCherry.Text = textBox.Text;
        }
        else if (_currentClickObj is BarcodeCherry)
        {
            BarcodeCherry barcodeCherry = (BarcodeCherry)_currentClickObj;
            var printTemplateComponentData = barcodeCherry.Tag as PrintTemplateComponentData;
            printTemplateComponentData.Text = textBox.Text;
            barcodeCherry.Barcode = textBox.Text;
        }
        else if (_currentClickObj is QrcodeCherry)
        {
            QrcodeCherry qrcodeCherry = (QrcodeCherry)_currentClickObj;
            var printTemplateComponentData = qrcodeCherry.Tag as PrintTemplateComponentData;
            printTemplateComponentData.Text = textBox.Text;
            qrcodeCherry.Barcode = textBox.Text;
        }
        else if (_currentClickObj is ImageCherry)
        {
            ImageCherry imageCherry = (ImageCherry)_currentClickObj;
            var printTemplateComponentData = imageCherry.Tag as PrintTemplateComponentData;
            printTemplateComponentData.Text = textBox.Text;
            imageCherry.ImageUrl = textBox.Text;
        }
    }
}
