using WmsCircle.DataPack.Operation;

namespace WmsCircle.Messaging;

/// <summary>
/// Order and task pause state of the station; 0 means running.
/// </summary>
public class OperationOrderPauseStatus : BaseMessage
{
    public int OrderStatus { get; }
    public int PauseStatus { get; }

    public OperationOrderPauseStatus(int orderStatus, int pauseStatus)
    {
        OrderStatus = orderStatus;
        PauseStatus = pauseStatus;
    }
}

/// <summary>
/// Spinner state of the operation buttons; 0 shows the spinners.
/// </summary>
public class PauseStatus : BaseMessage
{
    public int IsNotLoading { get; }

    public PauseStatus(int isNotLoading)
    {
        IsNotLoading = isNotLoading;
    }
}

/// <summary>
/// The station's task was started.
/// </summary>
public class StartTaskMessage : BaseMessage
{
}

/// <summary>
/// The station bins and the current pick, to rebuild the bin buttons.
/// </summary>
public class DeliveryOperationStationBins : BaseMessage
{
    public OperationDeliveryInfoResult InfoResult { get; }
    public IEnumerable<int> StationBins => InfoResult.Bins;

    public DeliveryOperationStationBins(OperationDeliveryInfoResult infoResult)
    {
        InfoResult = infoResult;
    }
}

/// <summary>
/// The operator tapped the assigned bin.
/// </summary>
public class DeliveryOperationBinClick : BaseMessage
{
    public int BinLocation { get; }

    public DeliveryOperationBinClick(int binLocation)
    {
        BinLocation = binLocation;
    }
}

/// <summary>
/// The short-pick quantity the operator chose.
/// </summary>
public class OperationEnterQtyCutShortMessage : BaseMessage
{
    public int Qty { get; }

    public OperationEnterQtyCutShortMessage(int qty)
    {
        Qty = qty;
    }
}
