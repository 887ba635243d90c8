/*
 * Code-behind for a UserControl whose constructor only loads its XAML-declared layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace WmsStationUI.Dialogs;

public partial class LoginSettingDialog : UserControl
{
    /// <summary>
    /// InitializeComponent must run first, or the XAML-defined controls won't exist.
    /// </summary>
    public LoginSettingDialog() => 
        this.InitializeComponent();
}
