using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using WmsCherry.BaseControl;
using WmsCircle.DataPack.Delivery;
using WmsCircle.Enums;
using WmsStationUI.Controls;
using WmsStationUI.ViewModels.Order;

namespace WmsStationUI.Pages.Order
{
    public partial class DeliveryTabItemDetails : UserControlBase<DeliveryTabItemDetailsViewModel>
    {
        public DeliveryTabItemDetails()
        {
            InitializeComponent();
            // Each instance has its own view model; a page may set a shared one instead.
            DataContext = new DeliveryTabItemDetailsViewModel();

            // AddHandler sees key presses inside the grid cells, where the scanner's keystrokes
            // arrive.
            this.AddHandler(InputElement.KeyDownEvent, Scanner_OnKeyDown);
        }

        /// <summary>
        /// Shows the lines of one order. Callers pass flag 0; no other value is used.
        /// </summary>
        public void UpdateParameter(string requestNo, DeliveryArchiveType archiveType, int flag)
        {
            (DataContext as DeliveryTabItemDetailsViewModel)?.UpdateParameter(requestNo, archiveType);
        }

        /// <summary>
        /// The open order's lines; null while none are shown.
        /// </summary>
        private IList<DeliveryItem>? Lines => (DataContext as DeliveryTabItemDetailsViewModel)?.GridData;

        /// <summary>
        /// Static, so one scan session is shared across all instances of this view.
        /// </summary>
        private static CancellationTokenSource? _cancelTokenSource;
        private static ScanGunHelper? _scanGunHelper;

        /// <summary>
        /// Treats keys typed into the grid as scanner input. The first key starts a session with
        /// an 800 interval; later keys are fed to it until it ends. Enter stops and clears the
        /// session.
        /// </summary>
        private void Scanner_OnKeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Source is not Visual source || source.FindAncestorOfType<DataGrid>(true) != LinesGrid) return;
            if (Lines == null) return;
            
            var viewModel = (DeliveryTabItemDetailsViewModel)DataContext!;
            var key = e.Key;
            if (key == Key.Enter)
            {
                _scanGunHelper?.Stop();
                _scanGunHelper?.Clear();
                return;
            }
            if (_scanGunHelper is { IsEnd: false })
            {
                if (string.IsNullOrEmpty(e.KeySymbol)) return;
                _scanGunHelper?.InputKey(e.KeySymbol[0]);
                e.Handled = true;
                // Clearing Source and setting Handled keeps the grid from acting on scanned
                // characters.
                e.Source = null;
            }
            else
            {
                if (string.IsNullOrEmpty(e.KeySymbol)) return;
                // A new session cancels the previous session's pending callback.
                _cancelTokenSource?.Cancel();
                _cancelTokenSource = new CancellationTokenSource();
                var cancelToken = _cancelTokenSource.Token;
                _scanGunHelper?.Stop();
                _scanGunHelper = new ScanGunHelper(800, (scan) =>
                {
                    if (scan.Item1 == ScanStatus.Success) {
                        WindowHelper.IncrementProcessCount();
                        // Matches barcode or product code without regard to case and selects the
                        // first hit. An unmatched scan does nothing.
                        var line = viewModel.GridData?.FirstOrDefault(x =>
                                string.Equals(x.ProductBarcode, scan.Item2,
                                    StringComparison.InvariantCultureIgnoreCase) || string.Equals(x.ProductCode, scan.Item2,
                                    StringComparison.InvariantCultureIgnoreCase));
                        if (line == null) return;
                        viewModel.SelectedItem = line;
                        LinesGrid.ScrollIntoView(line, null);
                    }
                }, cancelToken);
                _scanGunHelper.InputKey(e.KeySymbol[0]);
                e.Handled = true;
                e.Source = null;
            }
        }

        public DataGrid GetDataGrid() => LinesGrid;
    }
}
