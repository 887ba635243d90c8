/*
 * Configuration records. ColumnConfig describes one grid column's caption, bound field, order,
 * visibility and width. ConfigItem is a key and value pair, decoded as a list from a
 * SERVER_GET_CONFIG_REQUEST message. ConfigUpdateRequest sends one key with its new value.
 */
using WmsCircle.DataPack;

namespace WmsCircle.DataPack.System;

public class ColumnConfig
{
    public int Id { get; set; }
    public string FlagType { get; set; }
    public string CaptionName { get; set; }
    public string FieldName { get; set; }
    public int Sequence { get; set; }
    public int ColumnShow { get; set; }
    public int ColumnWidth { get; set; }
}

public class ConfigItem
{
    public int Id { get; set; }
    public string ConfigKey { get; set; }
    public string ConfigValue { get; set; }
}

public class ConfigItemsMessage : BaseMessageList<ConfigItem>
{
    public ConfigItemsMessage():base(MessageType.SERVER_GET_CONFIG_REQUEST)
    {
    }
}

public class ConfigUpdateRequest
{
    public ConfigUpdateRequest(string key, string value)
    {
        Key = key;
        this.value = value;
    }

    public string Key { get; set; }
    public string value { get; set; }
}
