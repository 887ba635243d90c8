using Avalonia.Controls;

namespace WmsCherry.Component;

/// <summary>
/// A text component.
/// </summary>
public class TextBlockCherry : CherryBase
{
    private readonly TextBlock _textBlock = new();

    public TextBlockCherry()
    {
        Child = _textBlock;
    }

    /// <summary>
    /// The text shown, i.e. the inner TextBlock's Text.
    /// </summary>
    public string Text
    {
        get => _textBlock.Text;
        set => _textBlock.Text = value;
    }

    public TextBlock GetInnerTextBlock() => _textBlock;
}
