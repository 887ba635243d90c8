// Stand-in: a small replacement for the Ursa UI control library (Ursa.Avalonia), which no registry serves here.
// The control themes of this library (avares://Ursa/Themes/Ursa.axaml) as a Styles object, for <u:UrsaStyles /> or code.
using Avalonia.Markup.Xaml;
using Avalonia.Styling;

namespace Ursa.Controls;

public class UrsaStyles : Styles
{
    public UrsaStyles() => Add((IStyle)AvaloniaXamlLoader.Load(new Uri("avares://Ursa/Themes/Ursa.axaml")));
}
