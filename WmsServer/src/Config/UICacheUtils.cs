/*
 * Keeps cached UI data, a list of logged-in user names with timestamps, loaded once by Register
 * and written back after each change.
 */
using System.Collections.Generic;
using WmsCircle.Config;
using WmsCircle.Entity;

namespace WmsServer.Config;

public class UICacheUtils
{
    private static ConfigManager? _configManager;
    private static AppCacheConfig? _appCacheConfig;

    public static void Register(ConfigManager configManager)
    {
        _configManager = configManager;
        _appCacheConfig = _configManager.LoadAppCacheConfig();
            
        SystemConfig.Register(_appCacheConfig);
    }

    public static AppCacheConfig GetAppCacheConfig() => _appCacheConfig;

    public static void SaveUser(string userName)
    {
        _appCacheConfig.LoginUserList ??= new List<LoginUserData>();

        // Names compare with ordinal, case-sensitive equality, so "Bob" and "bob" become two
        // entries; an existing entry keeps its first timestamp.
        var user = _appCacheConfig.LoginUserList.Find((x) => x.Name == userName);
        if (user==null)
        {
            // The timestamp is local time formatted with the current culture.
            _appCacheConfig.LoginUserList.Add(new LoginUserData(userName, DateTime.Now.ToString()));
        }
            
        // Saved even when nothing was added, and the save is started without being awaited.
        _configManager.SaveAppCacheConfig(_appCacheConfig);
    }

}
