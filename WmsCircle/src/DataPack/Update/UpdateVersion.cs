/*
 * Names an update version and lists each of its files with name and size.
 */
namespace WmsCircle.DataPack.Update;

public class UpdateVersion
{
    public string Version { get; set; }

    public List<UpdateVersionItem> Items { get; set; }
}

public class UpdateVersionItem
{
    public string FileName { get; set; }
    public long FileSize { get; set; }
    
}
