using System.Collections.Generic;
using WmsCircle.Config;
using WmsCircle.Entity;

namespace WmsServer.Config;

/// <summary>
/// Keeps cached login users; Register must run before SaveUser.
/// </summary>
public class UICacheUtils
{
    private static ConfigManager? _configManager;
    private static AppCacheConfig? _appConfig;

    public static void Register(ConfigManager configManager)
    {
        _configManager = configManager;
        _appConfig = _configManager.LoadAppCacheConfig();
            
        SystemConfig.Register(_appConfig);
    }

    public static AppCacheConfig GetAppCacheConfig() => _appConfig;

    public static void SaveUser(string userName)
    {
        _appConfig.LoginUserList ??= new List<LoginUserData>();

        // Names are matched by exact comparison, so an existing user is not added again and their
        // time is left unchanged.
        var user = _appConfig.LoginUserList.Find((x) => x.Name == userName);
        if (user==null)
        {
            // The time is stored as a local-culture string.
            _appConfig.LoginUserList.Add(new LoginUserData(userName, DateTime.Now.ToString()));
        }
            
        // Saved on every call, even when no user was added.
        _configManager.SaveAppCacheConfig(_appConfig);
    }

}
