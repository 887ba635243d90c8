namespace WmsCircle.AppConst;

/// <summary>
/// Application colours; imported with using static, no member is read yet.
/// </summary>
public static class AppColor
{
}
