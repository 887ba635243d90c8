/*
 * Dialog view model for picking a reduced quantity for one picking assignment. The constructor
 * reads the assignment's usable quantity and defaults the typed quantity to one less. It also
 * builds up to four preset quantities (three, two, one and zero quarters), each with a flag saying
 * whether it is offered. Choosing a preset, or confirming a typed value, sends an
 * OperationEnterQtyCutShortMessage through MApp and then raises RequestClose. Cancel only raises
 * RequestClose.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Irihi.Avalonia.Shared.Contracts;
using System;
using System.Windows.Input;
using WmsCircle.DataPack.Operation;
using WmsCircle.Messaging;

namespace WmsStationUI.Dialogs
{
    public partial class OperationChangeQtyDialogViewModel : ObservableObject, IDialogContext
    {
        [ObservableProperty]
        private string _productCode;

        [ObservableProperty]
        private int? _qty;

        [ObservableProperty]
        private int? _enterQty;

        public event EventHandler<object?> RequestClose;

        private OperationDeliveryInfoResult _deliveryInfoResult;
        [ObservableProperty]
        private int _enter0Qty;
        [ObservableProperty]
        private int _enter1Qty;
        [ObservableProperty]
        private int _enter2Qty;
        [ObservableProperty]
        private int _enter3Qty;

        [ObservableProperty]
        private bool _isEnter0Qty;
        [ObservableProperty]
        private bool _isEnter1Qty;
        [ObservableProperty]
        private bool _isEnter2Qty;
        [ObservableProperty]
        private bool _isEnter3Qty;
        public OperationChangeQtyDialogViewModel(OperationDeliveryInfoResult deliveryInfoResult)
        {

            EnterButtonCommand = new RelayCommand<int>(EnterCommand_handler);
            ChangeQtyDialogCancelCommand = new RelayCommand(ChangeQtyDialogCancelCommand_handler);
            ChangeQtyDialogYesCommand = new RelayCommand(ChangeQtyDialogYesCommand_handler);

            var qty = deliveryInfoResult.DeliveryItemAssignPicking.AssignUsableQty;
            _deliveryInfoResult = deliveryInfoResult;
            _productCode = deliveryInfoResult.DeliveryItemAssignPicking.ProductCode;
            _qty = qty;
            // For example, a usable quantity of 10 gives a default typed value of 9.
            _enterQty = qty - 1;
            _isEnter0Qty = true;
            _isEnter1Qty = true;
            _isEnter2Qty = true;
            _isEnter3Qty = true;

            // For quantities up to 4, the presets are set one by one, and only presets below qty
            // are offered. Qty 3 offers 2, 1 and 0. The zero preset is always offered. A qty of 0
            // or less matches no branch, so all four presets stay offered with the value 0.
            if (qty <= 4)
            {
                if (qty == 4)
                {
                    _enter0Qty = 3;
                    _enter1Qty = 2;
                    _enter2Qty = 1;
                    _isEnter0Qty = true;
                    _isEnter1Qty = true;
                    _isEnter2Qty = true;
                    _isEnter3Qty = true;
                }
                if (qty == 3)
                {
                    _enter1Qty = 2;
                    _enter2Qty = 1;
                    _isEnter0Qty = false;
                    _isEnter1Qty = true;
                    _isEnter2Qty = true;
                    _isEnter3Qty = true;
                }
                if (qty == 2)
                {
                    _enter2Qty = 1;
                    _isEnter0Qty = false;
                    _isEnter1Qty = false;
                    _isEnter2Qty = true;
                    _isEnter3Qty = true;
                }
                if (qty == 1)
                {
                    _enter3Qty = 0;
                    _isEnter0Qty = false;
                    _isEnter1Qty = false;
                    _isEnter2Qty = false;
                    _isEnter3Qty = true;
                    return;
                }

            }
            else
            {
                // Integer division into quarters: qty 10 gives quarter 2, so the choices are 6, 4, 2
                // and 0.
                var quarter = qty / 4;
                _enter0Qty = 3 * quarter;
                _enter1Qty = 2 * quarter;
                _enter2Qty = 1 * quarter;
                _enter3Qty = 0 * quarter;
                _isEnter0Qty = true;
                _isEnter1Qty = true;
                _isEnter2Qty = true;
                _isEnter3Qty = true;
            }
        }

        private void ChangeQtyDialogYesCommand_handler()
        {
            // GetQty turns a null EnterQty into an empty string, so confirming with no value
            // entered shows the warning instead of sending.
            if (string.IsNullOrEmpty(GetQty()) || string.IsNullOrWhiteSpace(GetQty()))
            {
                WmsServer.Utils.ToastUtils.ShowWarningIsNotNull();
            }
            else
            {
                // int.Parse reads back the text of the int EnterQty, so the value sent equals what
                // was entered.
                WmsServer.Core.MApp.Send(new OperationEnterQtyCutShortMessage(int.Parse(GetQty())));
                Close();
            }
        }

        private void ChangeQtyDialogCancelCommand_handler()
        {
            Close();
        }

        /// <summary>
        /// The preset button passes its quantity as the command parameter of
        /// RelayCommand&lt;int&gt;.
        /// </summary>
        private void EnterCommand_handler(int qty)
        {
            // EnterQty is updated before sending, so the bound field shows the preset that was
            // chosen.
            EnterQty = qty;

            WmsServer.Core.MApp.Send(new OperationEnterQtyCutShortMessage(qty));
            Close();
        }


        public ICommand EnterButtonCommand { get; }
        public ICommand ChangeQtyDialogCancelCommand { get; }
        public ICommand ChangeQtyDialogYesCommand { get; }

        /// <summary>
        /// Returns the empty string when EnterQty is null. Both the confirm check and the parse
        /// depend on this.
        /// </summary>
        public string GetQty()
        {
            return EnterQty.ToString();
        }


        public void Close()
        {
            // The result argument is true on every path, cancel included. A listener cannot use it
            // to tell a cancel from a confirm.
            RequestClose?.Invoke(this, true);
        }
    }
}
