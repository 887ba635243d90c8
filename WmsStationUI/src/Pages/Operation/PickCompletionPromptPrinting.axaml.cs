/*
 * Avalonia code-behind for a view typed to PickCompletionPromptPrintingViewModel; it adds no
 * logic.
 */
using Ursa.Controls;
using WmsCherry.BaseControl;
using WmsStationUI.ViewModels.Operation;

namespace WmsStationUI.Pages.Operation
{
    public partial class PickCompletionPromptPrinting : UserControlBase<PickCompletionPromptPrintingViewModel>
    {
        public PickCompletionPromptPrinting()
        {
            // Loads the paired .axaml markup, without which the control shows nothing.
            InitializeComponent();
        }
    }
}
