// Stand-in for an mDNS discovery library (printers on the network): the hosts come from the JSON file
// named by the environment variable WMS_STANDIN_ZEROCONF_HOSTS (none when unset).
// File format: [{"DisplayName":"Brand Model","IPAddress":"127.0.0.1",
//   "Services":{"_ipp._tcp.local.":{"Port":631,"Properties":[{"ty":"Brand Model"}]}}}]
using System.Net.NetworkInformation;
using System.Text.Json;

namespace Zeroconf;

public interface IZeroconfHost
{
    string DisplayName { get; }
    string IPAddress { get; }
    IReadOnlyDictionary<string, IService> Services { get; }
}

public interface IService
{
    int Port { get; }
    IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; }
}

public static class ZeroconfResolver
{
    /// <summary>
    /// The listed hosts that offer the asked protocol, each with only that service.
    /// </summary>
    public static Task<IReadOnlyList<IZeroconfHost>> ResolveAsync(string protocol, TimeSpan scanTime, int retries,
        int retryDelayMilliseconds, Action<IZeroconfHost> callback, CancellationToken cancellationToken,
        NetworkInterface[] netInterfacesToSendRequestOn)
    {
        // Unlike the Zeroconf library, which sends mDNS queries on the network and listens for
        // scanTime with retries, this stub ignores scanTime, retries, retryDelayMilliseconds,
        // cancellationToken and netInterfacesToSendRequestOn and answers at once from the file.
        var hosts = new List<IZeroconfHost>();
        foreach (var host in ReadHosts().Where(h => h.ServiceMap.ContainsKey(protocol)))
        {
            var found = new Host
            {
                DisplayName = host.DisplayName,
                IPAddress = host.IPAddress,
                ServiceMap = new Dictionary<string, Service> { [protocol] = host.ServiceMap[protocol] }
            };
            callback?.Invoke(found);
            hosts.Add(found);
        }
        return Task.FromResult<IReadOnlyList<IZeroconfHost>>(hosts);
    }

    /// <summary>
    /// The listed hosts' addresses grouped by the service domains they offer.
    /// </summary>
    public static Task<ILookup<string, string>> BrowseDomainsAsync(TimeSpan scanTime, int retries,
        int retryDelayMilliseconds, Action<string, string> callback, CancellationToken cancellationToken,
        NetworkInterface[] netInterfacesToSendRequestOn)
    {
        // Unlike the library, this stub does no network browse: every domain comes from the file.
        var pairs = ReadHosts().SelectMany(h => h.ServiceMap.Keys.Select(domain => (domain, h.IPAddress))).ToList();
        foreach (var (domain, address) in pairs)
        {
            callback?.Invoke(domain, address);
        }
        return Task.FromResult(pairs.ToLookup(p => p.domain, p => p.IPAddress));
    }

    private static List<Host> ReadHosts()
    {
        var path = Environment.GetEnvironmentVariable("WMS_STANDIN_ZEROCONF_HOSTS");
        if (string.IsNullOrEmpty(path))
        {
            return [];
        }
        return JsonSerializer.Deserialize<List<Host>>(File.ReadAllText(path)) ?? [];
    }

    private class Host : IZeroconfHost
    {
        public string DisplayName { get; set; }
        public string IPAddress { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("Services")]
        public Dictionary<string, Service> ServiceMap { get; set; } = [];

        IReadOnlyDictionary<string, IService> IZeroconfHost.Services =>
            ServiceMap.ToDictionary(s => s.Key, s => (IService)s.Value);
    }

    private class Service : IService
    {
        public int Port { get; set; }
        public List<Dictionary<string, string>> Properties { get; set; } = [];

        IReadOnlyList<IReadOnlyDictionary<string, string>> IService.Properties => Properties;
    }
}
