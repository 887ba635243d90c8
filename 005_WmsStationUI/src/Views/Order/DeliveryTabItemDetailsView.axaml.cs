using System.Timers;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.Input;
using NLog;
using WmsCircle.DataPack.Delivery;
using WmsCircle.Entity;
using WmsStationUI.Controls;
using WmsStationUI.ViewModels.Order;

namespace WmsStationUI.Views.Order
{
    public partial class DeliveryTabItemDetailsView : UserControl
    {
        public DeliveryTabItemDetailsView()
        {
            InitializeComponent();

            // AddHandler sees key presses inside the grid cells, where the scanner's keystrokes
            // arrive.
            this.AddHandler(InputElement.KeyDownEvent, KeyDown);
        }

        /// <summary>
        /// Static, so one scan session is shared across all instances of this view.
        /// </summary>
        private static CancellationTokenSource? _cancelTokenSource;
        private static ScanGunHelper? _scanGunHelper;

        /// <summary>
        /// Treats keys typed into a grid cell as scanner input. The first key starts a session with
        /// an 800 interval; later keys are fed to it until it ends. Enter stops and clears the
        /// session.
        /// </summary>
        private void KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Source is not DataGridCell) return;
            if (Item == null) return;
            
            var tabItemDetailsViewModel = WindowHelper.tabItemDetailsViewModel;
            var key = e.Key;
            // Any keystroke cancels the previous session's pending callback.
            _cancelTokenSource?.Cancel();
            if (key == Key.Enter)
            {
                _scanGunHelper?.Stop();
                _scanGunHelper?.Clear();
                return;
            }
            if (_scanGunHelper is { IsEnd: false })
            {
                _scanGunHelper?.InputKey((char)KeyInterop.VirtualKeyFromKey(key));
                e.Handled = true;
                // Clearing Source and setting Handled keeps the grid from acting on scanned
                // characters.
                e.Source = null;
            }
            else
            {
                _cancelTokenSource = new CancellationTokenSource();
                var cancelToken = _cancelTokenSource.Token;
                _scanGunHelper?.Stop();
                _scanGunHelper = new ScanGunHelper(800, (res) =>
                {
                    if (res.Item1 == ScanStatus.Success) {
                        WindowHelper.SetProcessCount();
                        // Matches barcode or product code without regard to case and selects the
                        // first hit. An unmatched scan does nothing.
                        tabItemDetailsViewModel.GridData1?.FirstOrDefault(x =>
                                string.Equals(x.ProductBarcode, res.Item2,
                                    StringComparison.InvariantCultureIgnoreCase) || string.Equals(x.ProductCode, res.Item2,
                                    StringComparison.InvariantCultureIgnoreCase))?
                            .Select(tabItemDetailsViewModel.GridData1);
                    }
                }, cancelToken);
                _scanGunHelper.InputKey((char)KeyInterop.VirtualKeyFromKey(key));
                e.Handled = true;
                e.Source = null;
            }
        }

        public DataGrid GetDataGrid() => DataGrid1;
    }
}
