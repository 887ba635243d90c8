/*
 * Holds fixed string keys for menu entries alongside a three-value status enum; the file carries
 * only names and values, no logic.
 */
namespace WmsStationUI.ViewModels
{
    /// <summary>
    /// These are const fields, so C# copies each value into any assembly that uses it, and a
    /// changed value only takes effect there after that assembly is rebuilt.
    /// </summary>
    public static class MenuKeys
    {
        public const string StationGroup = "StationGroup";
        /// <summary>
        /// Unlike most keys, this value contains a space, so it is not the member name spelled out.
        /// </summary>
        public const string MenuKeyMyDesktop = "My Desktop";
        public const string MenuKeyDeliveryList = "DeliveryList";
        public const string MenuKeyDeliveryItem = "DeliveryItem";
        public const string MenuKeyDeliveryTimeLine = "DeliveryTimeLine"; 
        public const string MenuKeyReceiveList = "ReceiveList";
        public const string MenuKeyReceiveItem = "ReceiveItem";
        public const string MenuKeyReceiveTimeLine = "ReceiveTimeLine";
        public const string MenuKeyDeliveryOperation = "DeliveryOperation";
        public const string MenuKeyReceiveOperation = "ReceiveOperation";
        public const string MenuKeyInventory = "Inventory";
        public const string MenuKeyProducts = "Products";
        public const string MenuKeyBotStatus = "BotStatus";
        /// <summary>
        /// The value holds spaces and an ampersand.
        /// </summary>
        public const string MenuKeyPodLocation = "Pod & Location";

        public const string MenuKeyLogs = "Logs";
        public const string MenuKeySystemSetting = "System";
        public const string MenuKeyDeliveryUnAssignList = "UnAssignDeliveryList";
        public const string MenuKeyDeliveryUnAssignItem = "UnAssignDeliveryItem";
        public const string MenuKeyReceiveUnAssignList = "UnAssignReceieList";
        public const string MenuKeyReceiveUnAssignItem = "UnAssignReceiveItem";
        public const string MenuKeyTransportModeOperation = "TransportModeOperation";
    }

    /// <summary>
    /// No values are given explicitly, so New is 0, Beta is 1 and Stable is 2, and
    /// default(ControlStatus) is New.
    /// </summary>
    public enum ControlStatus
    {
        New,
        Beta,
        Stable
    }
}
