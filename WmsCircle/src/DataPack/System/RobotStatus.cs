/*
 * Status snapshot for one robot: position and heading, the pod it carries, mission progress, error
 * and warning codes, charging and battery readings, and sensor flags.
 */
namespace WmsCircle.DataPack.System;

public class RobotStatus
{
    public int robotId { get; set; }
    /// <summary>
    /// The time value is a long, so it can exceed the int range that the other numeric fields use.
    /// </summary>
    public long time { get; set; }
    public int podId { get; set; }


    public int robotTransxPos { get; set; }
    public int robotTransyPos { get; set; }

    public string missionFeedback { get; set; }


    public int errorCode { get; set; }

    public int warningCode { get; set; }

    public string errorMsg { get; set; }

    public int taskId { get; set; }

    public bool isShutdown { get; set; }

    public bool isCharging { get; set; }

    public bool isWaitingForCharger { get; set; }

    public int chargingStationID { get; set; }

    public int robotTransId { get; set; }

    /// <summary>
    /// Directions are doubles while positions and coordinates are ints.
    /// </summary>
    public double robotTransDirection { get; set; }

    public double podTransDirection { get; set; }

    public int remainMission { get; set; }

    public int remainDistance { get; set; }

    public int reBattery { get; set; }

    public int reCurrent { get; set; }

    /// <summary>
    /// isPlate and isFar are ints, while the sensor flags further down are bools.
    /// </summary>
    public int isPlate { get; set; }

    public int isFar { get; set; }

    public int desX { get; set; }

    public int desY { get; set; }

    public bool onQR { get; set; }

    public bool isPlateTopSensorOn { get; set; }

    public bool isPlateBottomSensorOn { get; set; }

    public bool isLaserDetectFar { get; set; }

    public bool isLaserDetectNear { get; set; }

    public bool isLaserDetectMiddle { get; set; }

    public int maintenanceMode { get; set; }

    /// <summary>
    /// Compact label with robot, error code and pod; for example robot 3 with error 0 on pod 12
    /// gives BOTID:3_ERROR:0_PODID:12.
    /// </summary>
    public override string ToString()
    {
        return $"BOTID:{robotId}_ERROR:{errorCode}_PODID:{podId}";
    }
}
