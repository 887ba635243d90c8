using WmsStationUI.ViewModels.Order;

namespace WmsStationUI.Controls;

/// <summary>
/// Values and shared state of the order screens.
/// </summary>
public static class WindowHelper
{
    public const int DEFAULT_PAGE_NUMBER = 1;
    public const int DEFAULT_PAGE_BUTTON_COUNT = 5;
    public const int DEFAULT_PAGE_SIZE = 10;

    /// <summary>
    /// Page command parameter of the Fn-Enter key: reload the current page.
    /// </summary>
    public const string BUTTON_EVENT_TYPE_FN_ENTER = "FnEnter";

    public static double FONT_SIZE_SMALL { get; } = 12;

    /// <summary>
    /// Details pane of the delivery list; the list writes the chosen order into it.
    /// </summary>
    public static DeliveryTabItemDetailsViewModel TabItemDetailsViewModel { get; } = new();

    /// <summary>
    /// Number of scans that have been handled.
    /// </summary>
    public static int ProcessCount { get; private set; }

    public static void IncrementProcessCount()
    {
        ProcessCount++;
    }
}
