namespace WmsCircle.Enums
{
    /// <summary>
    /// Server setting IS_STATION_UI_DEBUG: CLOSE forces debug off, OPEN forces it on.
    /// </summary>
    public enum StationDebug
    {
        CLOSE = 0,
        OPEN = 1
    }
}
