/*
 * Lists supported regions, each tagged with its culture-name string through a Description
 * attribute.
 */
namespace WmsLocalization.Server;

public enum RegionCode
{
    [System.ComponentModel.Description("en-US")]
    EN_US = 0,

    [System.ComponentModel.Description("zh-CN")]
    ZH_CN = 1,

    [System.ComponentModel.Description("zh-Hans-CN")]
    ZH_HANS_CN = 2,

}
