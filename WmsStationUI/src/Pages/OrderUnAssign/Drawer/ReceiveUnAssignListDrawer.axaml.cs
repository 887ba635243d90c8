using Avalonia.Controls;

namespace WmsStationUI.Pages.OrderUnAssign.Drawer;

/// <summary>
/// 抽屉弹窗-待上架订单
/// 按日期、单号、商品编码和条码筛选待上架单据
/// </summary>
public partial class ReceiveUnAssignListDrawer : UserControl
{
    #region 构造函数

    /// <summary>
    /// 构造函数
    /// </summary>
    public ReceiveUnAssignListDrawer()
    {
        // Loads the markup; its bindings are compiled against the drawer view model.
        InitializeComponent(true);
    }

    #endregion
}
