/*
 * Station group settings, decoded as a list from a USER_ROLE_STATION_GROUP message.
 */
using WmsCircle.DataPack;

namespace WmsCircle.Entity;

public class StationGroup
{
    public int StationGroupID { get; set; }
    public int IsActive { get; set; }
    public int IsPrivate { get; set; }

    public string UpdateTime { get; set; }
    public int MaxUsers { get; set; }
    public int WorkTypeID { get; set; }
    public string Describe { get; set; }

    /// <summary>
    /// Shows only the numeric id; for example group 7 converts to "7".
    /// </summary>
    public override string ToString()
    {
        return StationGroupID.ToString();
    }
}

public class StationGroupResult : BaseMessageList<StationGroup>
{
    public StationGroupResult() : base(MessageType.USER_ROLE_STATION_GROUP)
    {
    }
}
