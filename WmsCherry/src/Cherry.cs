namespace WmsCherry;

/// <summary>
/// Small shared helpers of the UI layer.
/// </summary>
public static class Cherry
{
    /// <summary>
    /// The current local time as "yyyy-MM-dd HH:mm:ss".
    /// </summary>
    public static string DateTimeNow => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
}
