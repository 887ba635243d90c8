/*
 * Holds server-supplied station settings as static properties and exposes them through static
 * getters. LoadConfig turns a list of key/value items into a dictionary, then uses reflection to
 * match each key to the property of the same name and parses the text as a bool, int or string.
 * Every getter reads this shared static state, so LoadConfig has to run before them; until then
 * bools read false, ints 0 and strings null.
 */
using System.Collections.Generic;
using System.Reflection;
using WmsCircle.DataPack.System;

namespace WmsCircle.Config
{
    public class WmsConfig
    {
        public static void LoadConfig(List<ConfigItem> configs)
        {
            Dictionary<string, string> keyValues = new();
            foreach (ConfigItem configItem in configs)
            {
                // Keys must be unique and non-null: Add throws on a repeated ConfigKey, so such a
                // list aborts the whole load before any property is set.
                keyValues.Add(configItem.ConfigKey, configItem.ConfigValue);
            }

            // DeclaredProperties includes the internal static properties below, so a key only
            // takes effect if it spells a property name exactly, case included. Keys with no
            // matching property are ignored, properties with no key keep their current value, and
            // the readonly *_KEY fields are fields, so they are never written here.
            foreach (System.Reflection.PropertyInfo prop in typeof(WmsConfig).GetTypeInfo().DeclaredProperties)
            {
                string propName = prop.Name;
                string value = null;
                if (keyValues.TryGetValue(propName, out value))
                {
                    if (prop.PropertyType == typeof(bool))
                    {
                        // For a static property the target argument is ignored, so the value lands
                        // on the static property; bool.Parse accepts True or False in any case and
                        // throws FormatException on text such as "1".
                        prop.SetValue(propName, bool.Parse(value)); 
                    }
                    else if (prop.PropertyType == typeof(string))
                    {
                        prop.SetValue(propName, value);
                    }
                    else if (prop.PropertyType == typeof(int))
                    {
                        // int.Parse throws on text that is not an integer, which stops the load
                        // partway; properties already set keep their new values.
                        prop.SetValue(propName, int.Parse(value));
                    }
                }
            }
        }

        internal static bool IS_SHOW_DELIVERY_LIST_PAGE { get; set; }
        internal static bool IS_SHOW_RECEIVE_LIST_PAGE { get; set; }
        internal static string ENTER_QTY { get; set; }
        internal static string CYCLE_COUNT_LIST_PAGE { get; set; }
        internal static bool IS_SHOW_CYCLE_COUNT_LIST_PAGE { get; set; }
        internal static int STATION_UI_CHANGE_WMS_SERVER_STATION_GROUP_ID { get; set; }
        /// <summary>
        /// Compared against the StationDebug values in IsDebug; any other number defers to the
        /// debugger check.
        /// </summary>
        internal static int IS_STATION_UI_DEBUG { get; set; }
        internal static int RECEIVE_NEW_EMPTY_POD { get; set; }
        internal static int DELIVERY_OPERATION_BOT_STATUS_BIN { get; set; }
        internal static int DELIVERY_START_OPERATION_MAINTENANCE_TYPE { get; set; }
        internal static int DELIVERY_AUTO_CREATE_BIN { get; set; }
        internal static int DELIVERY_FIRST_SCAN_TYPE { get; set; }
        internal static int RECEIVE_FIRST_SCAN_TYPE { get; set; }
        internal static int CYCLE_FIRST_SCAN_TYPE { get; set; }
        internal static int PROD_BASIC_TYPES_OF_RACK { get; set; }
        internal static int STATION_UI_BOT_ERROR_NOTIFY_NUM_OF_TIMES { get; set; }
        internal static int STATION_UI_BOT_ERROR_NOTIFY_NUM_OF_TIMES_TIME { get; set; }
        internal static int WMS_SIMULATION { get; set; }
        internal static int DELIVERY_LIST_PAGE { get; set; }
        internal static int RECEIVE_LIST_PAGE { get; set; }
        internal static string STATION_UI_DELIVERY_PRINT_TEMPLATE { get; set; }
        internal static string STATION_UI_RECEIVE_PRINT_TEMPLATE { get; set; }
        internal static string STATION_UI_CYCLECOUNT_PRINT_TEMPLATE { get; set; }
        internal static int DELIVERY_PALLET_ODD_NUMBER_LEFT { get; set; }
        /// <summary>
        /// Each key string equals the name of the matching template property above, the same name
        /// LoadConfig matches against.
        /// </summary>
        public static readonly string DELIVERY_PRINT_TEMPLATE_KEY = "STATION_UI_DELIVERY_PRINT_TEMPLATE";
        public static readonly string RECEIVE_PRINT_TEMPLATE_KEY = "STATION_UI_RECEIVE_PRINT_TEMPLATE";
        public static readonly string CYCLECOUNT_PRINT_TEMPLATE_KEY = "STATION_UI_CYCLECOUNT_PRINT_TEMPLATE";
        public static int GetReceiveListPage()
        {
            return WmsConfig.RECEIVE_LIST_PAGE;
        }
        public static int GetDeliveryListPage()
        {
            return WmsConfig.DELIVERY_LIST_PAGE;
        }
        public static string GetDeliveryPrintTemplate()
        {
            return WmsConfig.STATION_UI_DELIVERY_PRINT_TEMPLATE;
        }
        public static string GetReceivePrintTemplate()
        {
            return WmsConfig.STATION_UI_RECEIVE_PRINT_TEMPLATE;
        }
        public static string GetCycleCountPrintTemplate()
        {
            return WmsConfig.STATION_UI_CYCLECOUNT_PRINT_TEMPLATE;
        }
        public static int GetWmsSimlation()
        {
            return WmsConfig.WMS_SIMULATION;
        }
        public static int GetStationUIBotErrorNumOfTimes()
        {
            return WmsConfig.STATION_UI_BOT_ERROR_NOTIFY_NUM_OF_TIMES;
        }
        public static int GetStationUIBotErrorNumOfTimesTime()
        {
            return WmsConfig.STATION_UI_BOT_ERROR_NOTIFY_NUM_OF_TIMES_TIME;
        }

        /// <summary>
        /// Overwrites the value LoadConfig set; a later LoadConfig that carries a
        /// PROD_BASIC_TYPES_OF_RACK key overwrites it again.
        /// </summary>
        public static void setProdBasicTypesOfRack(int value)
        {
            WmsConfig.PROD_BASIC_TYPES_OF_RACK = value;
        }
        
        public static int GetProdBasicTypesOfRack() {
            return WmsConfig.PROD_BASIC_TYPES_OF_RACK;
        }
        /// <summary>
        /// Splits ENTER_QTY on '|' and parses each piece in order, so "1|5|10" gives [1, 5, 10].
        /// ENTER_QTY must already be loaded, and any piece that is not an integer makes int.Parse
        /// throw.
        /// </summary>
        public static List<int> GetEnterQty()
        {
            List<int> enterQty = new List<int>();
            string[] enterQtyArr = ENTER_QTY.Split('|');
            for (int i = 0; i < enterQtyArr.Length; i++)
            {
                enterQty.Add(int.Parse(enterQtyArr[i]));
            }
            return enterQty;
        }
        public static bool IsShowCycleCountListPage()
        {
            return WmsConfig.IS_SHOW_CYCLE_COUNT_LIST_PAGE;
        }
        internal static bool IS_SHOW_SCAN_NO { get; set; }
        /// <summary>
        /// Returns false for CLOSE and true for OPEN; any other value falls back to whether a
        /// debugger is attached to the process.
        /// </summary>
        public static bool IsDebug()
        {
            if (WmsConfig.IS_STATION_UI_DEBUG == (int)WmsCircle.Enums.StationDebug.CLOSE)
            {
                return false;
            }
            else if (WmsConfig.IS_STATION_UI_DEBUG == (int)WmsCircle.Enums.StationDebug.OPEN)
            {
                return true;
            }
            return System.Diagnostics.Debugger.IsAttached;
        }
        
        public static bool IsShowScanNo()
        {
            return WmsConfig.IS_SHOW_SCAN_NO;
        }
        
        public static bool IsShowDeliveryListPage()
        {
            return WmsConfig.IS_SHOW_DELIVERY_LIST_PAGE;
        }
        
        public static bool IsShowReceiveListPage()
        {
            return WmsConfig.IS_SHOW_RECEIVE_LIST_PAGE;
        }
        
        /// <summary>
        /// Returns the raw debug number, where IsDebug resolves it to a bool.
        /// </summary>
        public static int IsStationDebug()
        {
            return WmsConfig.IS_STATION_UI_DEBUG;
        }
        /// <summary>
        /// Returns the raw STATION_UI_CHANGE_WMS_SERVER_STATION_GROUP_ID number, not a bool.
        /// </summary>
        public static int IsCanChangeWmsServer()
        {
            return WmsConfig.STATION_UI_CHANGE_WMS_SERVER_STATION_GROUP_ID;
        }
        
        public static int ReceiveNewEmptyPod()
        {
            return WmsConfig.RECEIVE_NEW_EMPTY_POD;
        }
        
        public static int DeliveryAutoCreateBin()
        {
            return WmsConfig.DELIVERY_AUTO_CREATE_BIN;
        }
        
        /// <summary>
        /// True only when the setting is exactly 1, so 0 or 2 both give false;
        /// DeliveryAutoCreateBin returns the raw number.
        /// </summary>
        public static bool IsDeliveryAutoCreateBin()
        {
            return WmsConfig.DELIVERY_AUTO_CREATE_BIN==1;
        }
        
        public static int DeliveryFirstScanType()
        {
            return WmsConfig.DELIVERY_FIRST_SCAN_TYPE;
        }
        public static int ReceiveFirstScanType()
        {
            return WmsConfig.RECEIVE_FIRST_SCAN_TYPE;
        }
        public static int CycleFirstScanType()
        {
            return WmsConfig.CYCLE_FIRST_SCAN_TYPE;
        }
        public static int DeliveryOperationBotStatusBin()
        {
            return WmsConfig.DELIVERY_OPERATION_BOT_STATUS_BIN;
        }
        public static int DeliveryStartOperationMaintenanceType()
        {
            return WmsConfig.DELIVERY_START_OPERATION_MAINTENANCE_TYPE;
        }
        /// <summary>
        /// Returns the raw DELIVERY_PALLET_ODD_NUMBER_LEFT number, not a bool.
        /// </summary>
        public static int DeliveryPalletOddNumberIsLeft()
        {
            return WmsConfig.DELIVERY_PALLET_ODD_NUMBER_LEFT;
        }
    }
}
