/*
 * Code-behind for the pick rack operation view; it only loads its XAML-defined layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;

namespace WmsStationUI.Pages.Operation
{
    public partial class PickRackOperation : UserControl
    {
        public PickRackOperation()
        {
            InitializeComponent();
        }
    }
}
