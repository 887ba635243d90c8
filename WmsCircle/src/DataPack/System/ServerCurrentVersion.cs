/*
 * Build time, version and source commit identifiers reported by the server.
 */
namespace WmsCircle.DataPack.System;

public class ServerCurrentVersion
{
    public string buildTime { get; set; }
    public string buildVersion { get; set; }
    public string commitId { get; set; }
    public string commitTime { get; set; }
}
