/*
 * Station run state, with Stop as 0 and Running as 1, and result codes for station task requests
 * that mix negative failures with positive successes. No StationTaskStatus member is 0, so a
 * default StationTaskStatus value names none of them.
 */
namespace WmsCircle.Enums
{
    public enum StationOperationStatus
    {
        Stop=0,
        Running=1
    }
    /**
     * 任务状态
     */
    public enum StationTaskStatus
    {
        NO_RESULT=-999,//当没有处理时候
        FAILED=-99,
        NOT_FOUND=-88,//当订单没有时候
        CANCEL=-66,//订单取消
        DUPLICATE_REQUEST=-2,
        BAD_REQUEST=-1,//当请求没有带客户端编号时候需要检查
        NO_PRODUCT_BARCODE=-11,
        NO_PRODUCT_SKU=-12,
        NO_PRODUCT_NAME=-13,
        RECEIVE_REQUEST_NO_NULL =-14,
        RECEIVE_ITEMS_NULL = -15,
        NO_PRODUCT_INFO = -16,
        MYSQL_PRODUCT_ERR = -17,
        RECEIVE_ORDER_REPEAT = -18,
        RECEIVE_ORDER_NO_PRODUCT = -19,
        RECEIVE_ALL_ERROR = -20,
        /// <summary>
        /// Shares -17 with MYSQL_PRODUCT_ERR, so a code of -17 cannot tell the two apart and
        /// turning it into a name yields only one of them.
        /// </summary>
        UN_COMPLETE_OPERATION_TASK_OK = -17,
        ADD_ERROR=-26,
        SUCCESS=1,
        // 登录成功
        LOGIN_SUCCESS=300,
        LOGIN_CURRENT_ACCOUNT_IS_ONLINE = -309,//当前账户已在线
        SCAN_LOCATION_CODE_SUCCESS=15,
        SCAN_PRODUCT_CODE_SUCCESS=16,
        SCAN_PRODUCT_COMPLETE_CODE_SUCCESS=18,
        SCAN_LOCATION_CODE_ERROR=-100,
        SCAN_PRODUCT_CODE_ERROR=-101,
        UPDATE_ERROR=52,
        OPERATION_RECEIVE_ITEM_ASSIGN_SUCCESS=17,
        OPERATION_CYCLE_CONFIRM_SUCCESS=19,
        OPERATION_RECEIVE_ITEM_ASSIGN_NOT_IN_STATION_GROUP=-200,
        OPERATION_POACHING_TASK_NOT_IN_STATION_GROUP=-201,
        OPERATION_RECEIVE_SCAN_BARCODE_ERR=-202,
        OPERATION_RECEIVE_SCAN_PRODUCT_CODE_ERROR=-203,
        OPERATION_RECEIVE_SCAN_PRODUCT_TO_MANY=-204,
        OPERATION_RECEIVE_SCAN_LOCATION_CODE=-205,
        /// <summary>
        /// Shares 18 with SCAN_PRODUCT_COMPLETE_CODE_SUCCESS.
        /// </summary>
        OPERATION_DELIVERY_ITEM_ASSIGN_SUCCESS=18,

        /// <summary>
        /// Shares -2 with DUPLICATE_REQUEST.
        /// </summary>
        ERROR=-2,
        /// <summary>
        /// Shares -1 with BAD_REQUEST.
        /// </summary>
        NONE=-1,
    }
}
