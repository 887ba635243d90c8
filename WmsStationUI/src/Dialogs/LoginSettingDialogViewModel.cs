/*
 * View model for a login settings dialog that fills its editable fields from the app config,
 * device id and current language, and offers the choices for station type and language. The
 * constructor sets backing fields directly, and the generated properties (ServerIp, StationType,
 * and so on) then carry the user's edits. The Get methods return those current property values for
 * the caller to read after the dialog is confirmed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using WmsCircle.Enums;
using WmsLocalization.Server;
using WmsServer.Config;
using WmsServer.Utils;

namespace WmsStationUI.Dialogs
{
    public partial class LoginSettingDialogViewModel : ObservableObject
    {
        public ObservableCollection<string> LanguageList { get; set; }
        [ObservableProperty]
        private string _serverIp;
        [ObservableProperty]
        private string _serverPort;
        [ObservableProperty]
        private string _stationGroupId;
        [ObservableProperty]
        private string _currentFlag;
        [ObservableProperty]
        private bool _useSSL = true;
        [ObservableProperty]
        private string _languageCode;
        [ObservableProperty]
        private string _stationType;
        public ObservableCollection<string> StationTypeList { get; set; }

        public LoginSettingDialogViewModel()
        {
            // Writing the backing fields instead of the generated properties avoids raising
            // PropertyChanged while the object is still being built.
            _currentFlag = SystemUtils.GetDeviceId();
            _serverIp = ConfigUtils.GetAppConfig().ServerUrl;
            // Port and group id are held as strings so the dialog's text fields can edit them, so
            // the reader must parse them back.
            _serverPort = ConfigUtils.GetAppConfig().ServerPort.ToString();
            _stationGroupId = ConfigUtils.GetAppConfig().StationGroupId.ToString();
            _stationType = ConfigUtils.GetAppConfig().StationType;
            _useSSL = ConfigUtils.GetAppConfig().UseSsl;
            LanguageList = new ObservableCollection<string>(GetAllLanguage());
            StationTypeList = new ObservableCollection<string>(GetStationType());
            _languageCode = LanguageManager.GetCurrentLanguage();
            // Only null triggers the fallback, so an empty string from config is kept as it is.
            if (_stationType == null)
            {
                // Takes the third OrderType name in enum order, so OrderType needs at least three
                // members or this throws.
                _stationType = GetStationType()[2];
            }
        }

        private List<string> GetStationType()
        {
            List<string> list = [];
            // Enum.GetValues returns members sorted by underlying value, which sets both the list
            // order and what index 2 above picks.
            foreach (OrderType item in Enum.GetValues(typeof(OrderType)))
            {
                list.Add(item.ToString());
            }
            return list;
        }

        private List<string> GetAllLanguage()
        {
            List<string> list = [];
            var regionCodes = Enum.GetValues(typeof(RegionCode));
            foreach (RegionCode item in regionCodes)
            {
                // Each RegionCode contributes its GetDes text rather than its enum name.
                list.Add(item.GetDes());
            }
            return list;
        }

        public string GetSelectStationType()
        {
            return StationType;
        }

        public string GetCurrentFlag()
        {
            return CurrentFlag;
        }

        public string GetServerIp()
        {
            return ServerIp;
        }

        public string GetServerPort()
        {
            return ServerPort;
        }
        public string GetStationGroupId()
        {
            return StationGroupId;
        }
        public string GetLanguageCode()
        {
            return LanguageCode;
        }
        public bool GetUseSSL()
        {
            return UseSSL;
        }
    }
}
