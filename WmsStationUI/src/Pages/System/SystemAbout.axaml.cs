using Avalonia.Controls;
using WmsServer.Core;
using WmsServer.Utils;

namespace WmsStationUI.Pages.System;

/// <summary>
/// The program's version and the build time of each of its components.
/// </summary>
public partial class SystemAbout : UserControl
{
    public SystemAbout()
    {
        InitializeComponent();
        TextBlockVersion.Text = VersionUtils.GetMainVersion();
        ComponentList.ItemsSource = WApp.GetComponentVersions()
            .Select(c => $"{c.Name} {c.Version}  {VersionUtils.GetCompileVersion(c.CompilerOptions.CompileTime)}");
    }
}
