using Avalonia.Controls;

namespace WmsStationUI.Pages.System;

/// <summary>
/// Two centred lines of text, shown in place of a panel that has nothing to show yet.
/// </summary>
public partial class TitleControl : UserControl
{
    public TitleControl()
    {
        InitializeComponent();
    }

    public void UpdateTextRow1(string text)
    {
        TextBlockRow1.Text = text;
    }

    public void UpdateTextRow2(string text)
    {
        TextBlockRow2.Text = text;
    }
}
