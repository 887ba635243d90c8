/*
 * Top-level views; UserLoginLoading is 21, outside the 0 to 8 run of the other members.
 */
namespace WmsCircle.Enums
{
    public enum UserControlView
    {
        NONE=0,
        MainView=1,
        UserLogin=2,
        UserLoginLoading=21,
        DeviceLock=3,
        VersionUpdate=4,
        LicenseInfo=5,
        InitLoading=6,
        DeviceNoNetwork=7,
        ForceUserLogin=8,
    }
}
