/*
 * Heartbeat reply decoded from a HEARTBEAT message: server time, task type, pause and order
 * status, maintenance and running flags, robots reporting errors, and the watched devices with
 * their address and login time.
 */
using WmsCircle.DataPack;
using WmsCircle.Messaging;

namespace WmsCircle.DataPack.System;

public class Heartbeat :BaseMessage
{
    public string CurrentTime { get; set; }
    public string TaskType { get; set; }
    public int PauseStatus { get; set; }
    
    public int OrderStatus { get; set; }
    
    public bool Maintenance { get; set; }
    
    public bool IsOperationRunning { get; set; }
    
    public List<RobotStatus> ErrStatus { get; set; }
    
    public List<WatchItem> WatchItems { get; set; }
}

public class WatchItem
{
    public string DeviceId { get; set; }
    public string DeviceIp { get; set; }
    public string LoginTime { get; set; }
}

public class HeartbeatMessage :BaseMessageData<Heartbeat>
{
    public HeartbeatMessage() : base(MessageType.HEARTBEAT)
    {
        
    }
}
