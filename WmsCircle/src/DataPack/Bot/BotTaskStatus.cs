namespace WmsCircle.DataPack.Bot
{
    /// <summary>
    /// Bot Status 详细参考文档
    /// </summary>
    public class BotTaskStatus
    {
        /// <summary>
        /// Public fields, not properties; serializers must include fields.
        /// </summary>
        public int BotId;
        /// <summary>
        /// Time is a long.
        /// </summary>
        public long Time;
        public int RobotTransXPos;
        public int RobotTransYPos;
        public int ErrorCode;
        public int WarningCode;
        public String ErrorMsg;

        /// <summary>
        /// taskId 在数据库中的Id
        /// </summary>
        public int TaskId;
        public int TaskType;
        public int TaskDestX;
        public int TaskDestY;
        public int TaskPodID;

        public int IsNeedRotation;
        public int TaskStationId;
        public int TaskStatus;
        /// <summary>
        /// 0：不关机，1：关机
        /// </summary>
        public bool IsShutdown;
        /// <summary>
        /// 0：没充电，1：充电
        /// </summary>
        public bool IsCharging;
        /// <summary>
        /// 0：没有等待充电机，1：等待充电机
        /// </summary>
        public bool IsWaitingForCharger;
        /// <summary>
        /// 0：不停用，1：停用
        /// </summary>
        public bool IsDisabled;
        /// <summary>
        /// 0：不等待工作站，1：等待工作站
        /// </summary>
        public bool IsWaitingForStation;
        /// <summary>
        /// 移动距离
        /// </summary>
        public int RemainDistance;
        /// <summary>
        /// Remaining battery.
        /// </summary>
        public int ReBattery;
        /// <summary>
        /// -1 means no pod; zero cannot serve that purpose.
        /// </summary>
        public int PodId = -1;
        /// <summary>
        /// -1 means no charging station assigned.
        /// </summary>
        public int ChargingStationID = -1;
    }
}
