/*
 * Per-user configuration entry: key, value and an integer active flag.
 */
namespace WmsCircle.DataPack.System;

public class UserConfig
{
    public int Id { get; set; }

    public string UserName { get; set; }

    public string ConfigKey { get; set; }

    public string ConfigValue { get; set; }

    public int Active { get; set; }
}
