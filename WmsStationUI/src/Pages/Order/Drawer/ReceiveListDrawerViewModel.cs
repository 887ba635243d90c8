/*
 * Backs a search drawer for receive orders. The constructor loads the status options, sets a
 * default date range and fills the station groups available for receive orders. Search turns the
 * form fields into a first-page ReceivePageRequest, broadcasts it through MApp together with the
 * host id, and then asks the host to close the drawer. Cancel only closes it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Irihi.Avalonia.Shared.Contracts;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WmsCircle;
using WmsCircle.Config;
using WmsCircle.DataPack.Receive;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsServer.Core;
using WmsServer.Utils;

namespace WmsStationUI.Pages.Order.Drawer
{
    public partial class ReceiveListDrawerViewModel : ObservableObject, IDialogContext
    {
        [ObservableProperty] private ObservableCollection<StationGroup> _stationGroupList;
        [ObservableProperty] private StationGroup _stationGroupListSelectItem;
        [ObservableProperty] private ObservableCollection<string> _orderStateList;
        [ObservableProperty] private string _orderStateListSelectItem;
        [ObservableProperty] private string _receiveSearchDrawerTitle;
        [ObservableProperty] private DateTime? _startDate;
        [ObservableProperty] private DateTime? _endDate;
        [ObservableProperty] private string _productBarcode;
        [ObservableProperty] private string _productCode;
        [ObservableProperty] private string _requestNo;
        [ObservableProperty] private bool? _isStationGroupVisible;
        
        /// <summary>
        /// Carried into every ReceivePageSearch message, presumably so the right listener can pick
        /// up the results.
        /// </summary>
        private string _hostId;

        public ICommand SearchCommand { get; }
        public ICommand CancelCommand { get; }
        public ReceiveListDrawerViewModel(string hostId)
        {
            _orderStateList = new ObservableCollection<string>(UApp.GetTaskStatus());
            _orderStateListSelectItem = _orderStateList[0];
            _stationGroupList = new ObservableCollection<StationGroup>();
            _hostId = hostId;
            // Default range covers five whole days including today, e.g. a start of the 6th when
            // today is the 10th.
            _startDate = DateTime.Today.AddDays(-4);
            _endDate = DateTime.Today;
            _receiveSearchDrawerTitle = "Receive Search";
            SearchCommand = new RelayCommand(SearchCommand_Handler);
            CancelCommand = new RelayCommand(CancelCommand_handler);
            // Runs last because it fills the already-created station group collection.
            CheckRole();
        }

        private void CancelCommand_handler()
        {
            Close();
        }

        private void SearchCommand_Handler()
        {
            ReceivePageRequest pageRequest = GetReceivePageRequest();
            // A null request means a date was missing and a warning was already shown, so the
            // drawer stays open for correction.
            if (pageRequest == null)
            {
                return;
            }
            MApp.Send(new ReceivePageSearch(pageRequest,_hostId));
            Close();
        }

        private ReceivePageRequest GetReceivePageRequest()
        {
            if (!StartDate.HasValue || !EndDate.HasValue)
            {
                ToastUtils.ShowWarning(WmsLocalization.Assets.ResLanguage.Info_is_not_null);
                return null;
            }
            //time
            // The picked local dates are sent as whole days: from the start day's midnight to the
            // end of the end day, so the end day's orders are included.
            string startTime = StartDate.Value.ToString("yyyy-MM-dd 00:00:00");
            string endTime = EndDate.Value.ToString("yyyy-MM-dd 23:59:59");
            ReceivePageRequest request = new ReceivePageRequest();
            // There is no selection when CheckRole found no groups, so the configured
            // SystemConfig.GroupId is used instead.
            if (StationGroupListSelectItem == null)
            {
                request.StationGroupId = SystemConfig.GroupId;
            }
            else
            {
                request.StationGroupId = StationGroupListSelectItem.StationGroupID;
            }
            // status
            if (Enum.TryParse(OrderStateListSelectItem, out TaskV2Status status))
            {
                request.OrderStatusId = (int)status;
            }
            // others
            request.StartTime = startTime;
            request.EndTime = endTime;
            
            request.ProductBarcode = ProductBarcode;
            request.RequestNo = RequestNo;
            request.ProductCode = ProductCode;
            // Every new search starts at the first page, with the page size taken from WmsConfig.
            request.CurrentPage = 1;
            request.EveryPageCount = WmsConfig.GetReceiveListPage();
            return request;
        }

        private void CheckRole()
        {
            List<StationGroup> groups = UApp.GetStationGroups(OrderType.RECEIVE);
            if (groups == null || groups.Count == 0)
            {
                // Backing fields are written directly, without change notifications, which is
                // acceptable because this only runs from the constructor before any binding.
                _isStationGroupVisible = false;
                _stationGroupList.Clear();
                return;
            }
            
            _isStationGroupVisible = true;
            _stationGroupList.Clear();
            groups.ForEach(p =>
            {
                _stationGroupList.Add(p);
             
            });
            // Preselects the first group so a search without touching the picker still targets a
            // real group.
            _stationGroupListSelectItem = _stationGroupList[0];
        }

        public event EventHandler<object> RequestClose;
        /// <summary>
        /// The host presumably subscribes to RequestClose. With no subscriber the null-conditional
        /// makes this do nothing.
        /// </summary>
        public void Close()
        {
            RequestClose?.Invoke(this, null);
        }
    }
   
}
