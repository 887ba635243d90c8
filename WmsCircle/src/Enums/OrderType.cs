namespace WmsCircle.Enums
{
    /// <summary>
    /// The values are -1, 1, 0 and 11, so a default of 0 means CYCLE_COUNT.
    /// </summary>
    public enum OrderType
    {
        /**
        * 拣选订单
        */
        DELIVERY=-1,
        /**
         * 作业类型 1:收货订单  -1:拣选订单 0:盘点
         */
        RECEIVE=1,
        /**
         * 盘点
         */
        CYCLE_COUNT=0,
        /**
        * 作业类型 回库模式
         */
        TRANSPORT_MODE=11,

    }
}
