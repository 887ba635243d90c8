/*
 * Builds the data for a station group's home desktop view: header text, station identity, status
 * indicators with matching brushes, order and item counts, an efficiency figure, a
 * recent-operations list and an announcement list. The parameterless constructor fills every value
 * at once through InitializeData. Only the station group id, station type and device id come from
 * outside this class. All other values are fixed literals or the current time. The two small
 * classes at the end are the row types held by the two lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Avalonia.Media;
using WmsCircle.Config;
using WmsServer.Utils;

namespace WmsStationUI.ViewModels.Home
{
    public partial class StationGroupDesktopViewModel : ObservableObject { 
        
        /// <summary>
        /// The CommunityToolkit source generator turns each [ObservableProperty] field into a
        /// public property, such as BannerHeader, that raises PropertyChanged when assigned, so
        /// views should bind to the property and not the field.
        /// </summary>
        [ObservableProperty]
        private string _bannerHeader;

        [ObservableProperty]
        private string _stationGroupId;

        [ObservableProperty]
        private string _stationType;

        [ObservableProperty]
        private string _operationStatus;

        /// <summary>
        /// Each status string here is paired with a brush, so a view can color the indicator from
        /// its own property instead of converting the text.
        /// </summary>
        [ObservableProperty]
        private SolidColorBrush _statusColor;

        [ObservableProperty]
        private string _currentUserName;

        [ObservableProperty]
        private string _loginTime;

        [ObservableProperty]
        private string _deviceId;

        [ObservableProperty]
        private string _serverConnectionStatus;

        [ObservableProperty]
        private SolidColorBrush _serverConnectionColor;

        [ObservableProperty]
        private string _mqServiceStatus;

        [ObservableProperty]
        private SolidColorBrush _mqServiceColor;

        [ObservableProperty]
        private string _maintenanceMode;

        [ObservableProperty]
        private SolidColorBrush _maintenanceColor;

        /// <summary>
        /// The counts and the efficiency figure are nullable, so each can hold no value as well as
        /// a number.
        /// </summary>
        [ObservableProperty]
        private int? _unAssignOrders;

        [ObservableProperty]
        private int? _unAssignItems;

        [ObservableProperty]
        private int? _pickingOrders;

        [ObservableProperty]
        private int? _pickingItems;

        [ObservableProperty]
        private int? _completedOrders;

        [ObservableProperty]
        private int? _completedItems;

        [ObservableProperty]
        private double? _todayEfficiency;

        /// <summary>
        /// A whole new collection is assigned through the generated property, which notifies
        /// bindings; items added later to the collection are reported by ObservableCollection
        /// itself.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<RecentOperationItem> _recentOperations;

        [ObservableProperty]
        private ObservableCollection<AnnouncementItem> _announcements;

        public ICommand NavigateToReceiveCommand { get; }
        public ICommand NavigateToDeliveryCommand { get; }
        public ICommand NavigateToCycleCommand { get; }
        public ICommand NavigateToInventoryCommand { get; }
        public ICommand NavigateToOperationCommand { get; }
        public ICommand ViewAllRecordsCommand { get; }

        public StationGroupDesktopViewModel()
        {
            // All bound properties are set during construction, so bindings read filled values
            // from the first render.
            InitializeData();
        }

        private void InitializeData()
        {
            // The group id is converted to a string because StationGroupId is bound as text.
            StationGroupId = SystemConfig.GroupId.ToString();
            // The fallback text is used when StationType is null.
            StationType = SystemConfig.StationType ?? "未知";
            BannerHeader = "Demo wms system";
            OperationStatus = "正常运行";
            // Operation, server, MQ and maintenance indicators are all built from the same color
            // literal, with a new brush instance for each property.
            StatusColor = new SolidColorBrush(Color.Parse("#00B42A"));
            CurrentUserName = "未登录";
            // Holds the local time at construction; for example, 9:05:07 in the evening formats
            // its time part as 21:05:07 under the HH pattern.
            LoginTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            DeviceId = SystemUtils.GetDeviceId();
            ServerConnectionStatus = "已连接";
            ServerConnectionColor = new SolidColorBrush(Color.Parse("#00B42A"));
            MqServiceStatus = "运行中";
            MqServiceColor = new SolidColorBrush(Color.Parse("#00B42A"));
            MaintenanceMode = "关闭";
            MaintenanceColor = new SolidColorBrush(Color.Parse("#00B42A"));
            UnAssignOrders = 12;
            UnAssignItems = 156;
            PickingOrders = 8;
            PickingItems = 89;
            CompletedOrders = 45;
            CompletedItems = 523;
            TodayEfficiency = 92.5;

            RecentOperations = new ObservableCollection<RecentOperationItem>
            {
                new RecentOperationItem { Description = "收货订单 RO-2026042801", Operator = "张三", Time = "10:23:45", StatusText = "已完成", StatusColor = new SolidColorBrush(Color.Parse("#00B42A")) },
                new RecentOperationItem { Description = "出库订单 DO-2026042802", Operator = "李四", Time = "10:15:30", StatusText = "进行中", StatusColor = new SolidColorBrush(Color.Parse("#165DFF")) },
                new RecentOperationItem { Description = "盘点任务 PC-2026042803", Operator = "王五", Time = "09:58:12", StatusText = "已完成", StatusColor = new SolidColorBrush(Color.Parse("#00B42A")) },
                new RecentOperationItem { Description = "收货订单 RO-2026042804", Operator = "赵六", Time = "09:42:05", StatusText = "暂停", StatusColor = new SolidColorBrush(Color.Parse("#FF7D00")) },
                new RecentOperationItem { Description = "出库订单 DO-2026042805", Operator = "张三", Time = "09:30:18", StatusText = "已完成", StatusColor = new SolidColorBrush(Color.Parse("#00B42A")) }
            };

            Announcements = new ObservableCollection<AnnouncementItem>
            {
                new AnnouncementItem { Title = "系统将于今晚22:00进行例行维护", Time = "2026-04-28 08:00" },
                new AnnouncementItem { Title = "新版本v2.5.0已发布，请及时更新", Time = "2026-04-27 15:30" },
                new AnnouncementItem { Title = "五一劳动节放假通知", Time = "2026-04-26 10:00" },
                new AnnouncementItem { Title = "仓库安全操作培训提醒", Time = "2026-04-25 14:20" }
            };
        }
    }

    /// <summary>
    /// Plain row class with no change notification, so changing a property on an item already in
    /// the list does not refresh the view; each row carries its own status brush.
    /// </summary>
    public class RecentOperationItem
    {
        public string Description { get; set; }
        public string Operator { get; set; }
        public string Time { get; set; }
        public string StatusText { get; set; }
        public SolidColorBrush StatusColor { get; set; }
    }

    /// <summary>
    /// Time is kept as a preformatted string, so the view shows it as given without date
    /// formatting.
    /// </summary>
    public class AnnouncementItem
    {
        public string Title { get; set; }
        public string Time { get; set; }
    }
}
