/*
 * Code-behind for a quantity-entry dialog control, whose text-change handler rejects input that
 * does not parse as an int.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace WmsStationUI.Dialogs;

public partial class OperationChangeQtyDialog : UserControl
{
    public OperationChangeQtyDialog()
    {
        InitializeComponent();
    }
    private void TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        var textBox = (TextBox)sender;

        // An empty box is left alone so the user can clear the field.
        if (string.IsNullOrEmpty(textBox.Text)) return;

        if (!int.TryParse(textBox.Text, out _))
        {
            // Drops only the last character, e.g. "12a" becomes "12".
            textBox.Text = textBox.Text.Remove(textBox.Text.Length-1);
            // Puts the caret back at the end so typing continues after the kept digits.
            textBox.CaretIndex = textBox.Text.Length;
            return;
        }
    }

    private void EnterQtyNumericByteUpDown_OnValueChanged(object? sender, Ursa.Controls.ValueChangedEventArgs<byte> e)
    {
        
    }
}
