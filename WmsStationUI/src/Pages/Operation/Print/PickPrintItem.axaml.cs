using WmsCherry.BaseControl;
using WmsStationUI.ViewModels.Operation.Print;

namespace WmsStationUI.Pages.Operation.Print;

/// <summary>
/// One basket of a completed order, shown as a tab of the print dialog.
/// </summary>
public partial class PickPrintItem : UserControlBase<PickPrintItemViewModel>
{
    public PickPrintItem()
    {
        InitializeComponent();
        DataContext = new PickPrintItemViewModel { Control = this };
    }
}
