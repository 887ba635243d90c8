/*
 * Reads and writes three JSON files: application config, license config and a cache of UI data,
 * each at a path given at construction. Each Load method binds its file into a new object. When
 * the file does not exist, it returns a default-constructed one instead, so the result is non-null
 * either way. A file that exists but holds malformed JSON makes Build throw rather than fall back
 * to defaults. Each Save method serializes the whole object with indentation and overwrites its
 * file on a thread-pool task. The class keeps no config state; the static helper classes below
 * hold the loaded objects and hand them back to be saved.
 */
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using NLog;
using WmsCircle.Config;
using WmsServer.Core;

namespace WmsServer.Config;

public class ConfigManager(string configFilePath,string licenseFilePath,string appCacheFilePath)
{
    private readonly string _configFilePath = configFilePath;
    private readonly string _licenseFilePath = licenseFilePath;
    private readonly string _appCacheFilePath=appCacheFilePath;

    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();


    public AppCacheConfig? LoadAppCacheConfig()
    {
        // A missing file is not an error: defaults come back and nothing is written until a Save
        // call.
        if (!File.Exists(_appCacheFilePath))
        {
            return new AppCacheConfig();
        }
            
        // 从 JSON 文件读取配置数据
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(_appCacheFilePath, optional: false, reloadOnChange: false)
            .Build();
        // 将配置数据绑定到 AppCacheConfig 类的实例中
        var config = new AppCacheConfig();
        // Bind matches JSON keys to property names regardless of case, ignores keys with no
        // matching property, and leaves properties absent from the file at their constructor
        // defaults.
        configuration.Bind(config);
        
        ConfigManager.Logger.Info("Load AppCacheConfig Success");
        return config;
            
    }
    /// <summary>
    /// 加载配置
    /// </summary>
    public AppConfig? LoadConfig()
    {
        if (!File.Exists(_configFilePath))
        {
            return new AppConfig();
        }
            
        // 从 JSON 文件读取配置数据
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(_configFilePath, optional: false, reloadOnChange: false)
            .Build();
        // 将配置数据绑定到 AppConfig 类的实例中
        var config = new AppConfig();
        configuration.Bind(config);
        
        ConfigManager.Logger.Info("Load Config Success");
        return config;
            
    }

    /// <summary>
    /// 加载license配置
    /// </summary>
    public LicenseConfig? LoadLicense()
    {
        if (!File.Exists(_licenseFilePath))
        {
            return new LicenseConfig();
        }
            
        // 从 JSON 文件读取配置数据
        var configuration = new ConfigurationBuilder()
            .AddJsonFile(_licenseFilePath, optional: false, reloadOnChange: true)
            .Build();
        // 将配置数据绑定到 LicenseConfig 类的实例中
        var config = new LicenseConfig();
        configuration.Bind(config);
        
        ConfigManager.Logger.Info("Load License Success");
        return config;
            
    }
        
    
    public async Task SaveAppCacheConfig(AppCacheConfig appConfig)
    {
        // Task.Run moves serialization and the blocking write off the caller's thread; the task
        // completes after the file is written, and a write failure surfaces only where it is
        // awaited.
        await Task.Run(() =>
        {
            var options = new JsonSerializerOptions() { WriteIndented = true };
            var newConfig = JsonSerializer.Serialize(appConfig, options);
            // WriteAllText replaces the whole file, so the object passed in must be the complete
            // config, not just the changed fields.
            File.WriteAllText(_appCacheFilePath,newConfig);
            ConfigManager.Logger.Info("save AppCacheconfig -> {}", newConfig);
        });
    }
    
    /// <summary>
    /// 保存配置
    /// </summary>
    public async Task SaveConfig(AppConfig appConfig)
    {
        await Task.Run(() =>
        {
            var options = new JsonSerializerOptions() { WriteIndented = true };
            var newConfig=JsonSerializer.Serialize(appConfig, options);
            File.WriteAllText(_configFilePath,newConfig);
            ConfigManager.Logger.Info("save config -> {}", newConfig);
        });
    }

    /// <summary>
    /// 保存license配置
    /// </summary>
    public async Task SaveLicense(LicenseConfig appConfig)
    {
        await Task.Run(() =>
        {
            var options = new JsonSerializerOptions() { WriteIndented = true };
            var newConfig=JsonSerializer.Serialize(appConfig, options);
            File.WriteAllText(_licenseFilePath,newConfig);
            // Unlike the other two saves, only the file path is logged here, not the serialized
            // content.
            ConfigManager.Logger.Info("save license -> {}", _licenseFilePath);
        });
    }
        
        
}
