using Ursa.Controls;
using WmsCherry.BaseControl;
using WmsStationUI.Common.Router;
using WmsStationUI.ViewModels.Operation;
using WmsStationUI.ViewModels.Setting;

namespace WmsStationUI.Pages.Operation
{
    public partial class PickCompletionPromptPrinting : UserControlBase<PickCompletionPromptPrintingViewModel>
    {
        public PickCompletionPromptPrinting()
        {
            // Loads the paired markup; named controls like ButtonSkipPrinting exist only after
            // this call.
            InitializeComponent();
        }
    }
}
