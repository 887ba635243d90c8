/*
 * Menu and screen identifiers used to pick which page is shown.
 */
namespace WmsCircle.Enums
{
    public enum MenuType
    {
        NONE=0,
        MAIN_MENU=1,
        LOGIN=2,
        REPLENISH = 3,
        REPLENISH_ITEM = 4,
        PICK =5,
        PICK_ITEM = 6,
        INVENTORY_CHECK=7,
        SYSTEM_SETTING=8,
        INVENTORY_SEARCH=9,
        GENERATE_DATA=10,
        PICK_OPERATION=11,//拣选复核
        /// <summary>
        /// Members from here on take implicit values counting up from PICK_OPERATION's 11, so
        /// REPLENISH_OPERATION is 12 and DEV_DEBUG is 27, and inserting a member shifts every later
        /// value.
        /// </summary>
        REPLENISH_OPERATION,//上架作业
        OPERATION_STATUS,//作业状态
        OPERATION_RECEIVE,//收货作业
        OPERATION_DELIVERY,//拣选作业
        OPERATION_CYCLE,//盘点作业
        OPERATION_CURRENT_TYPE,//作业状态
        OFFLINE_STATUS,//工作站离线下
        DELIVERY_ALL_TASK_COMPLETE,//所有任务完成的界面
        RECEIVE_ALL_TASK_COMPLETE,//所有任务完成的界面
        CYCLE_ALL_TASK_COMPLETE,//所有任务完成的界面
        PDA,//通过PDA进行拣选
        BOT_STATUS,//返回机器人状态界面
        BIND_BIN,
        DELIVERY_ORDER_COMPLERE,//拣选订单完成时候
        MAINTENANCE_WARNINGS,//中间件报错
        DEV_DEBUG,//开发
    }
}
