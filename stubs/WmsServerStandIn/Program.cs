// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Usage: dotnet run --project stubs/WmsServerStandIn -- --urls http://127.0.0.1:5080 --seed <file>

using WmsServerStandIn;

string url = "http://127.0.0.1:5080";
string seed = null;
for (var i = 0; i < args.Length; i++)
{
    var arg = args[i];
    string Value(string name) => arg.Contains('=') ? arg[(arg.IndexOf('=') + 1)..]
        : i + 1 < args.Length ? args[++i]
        : throw new ArgumentException($"{name} needs a value");

    if (arg == "--urls" || arg.StartsWith("--urls="))
    {
        url = Value("--urls");
    }
    else if (arg == "--seed" || arg.StartsWith("--seed="))
    {
        seed = Value("--seed");
    }
    else if (arg is "-h" or "--help")
    {
        Console.WriteLine("WmsServerStandIn [--urls http://127.0.0.1:5080] [--seed seed.json]");
        return 0;
    }
    else
    {
        Console.Error.WriteLine($"Unknown argument: {arg}");
        return 2;
    }
}

// --urls may list several addresses (';'); the stand-in listens on the first.
url = url.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)[0];
seed = Path.GetFullPath(seed ?? StandInState.DefaultSeedPath);

StandInState state;
try
{
    state = StandInState.Load(seed);
}
catch (Exception e) when (e is IOException or InvalidDataException or Newtonsoft.Json.JsonException)
{
    Console.Error.WriteLine($"Cannot load the seed {seed}: {e.Message}");
    return 1;
}

await using var server = await StandInServer.StartAsync(url, state);
Console.WriteLine($"WMS server stand-in: {server.StationUrl}?stationType=..&session=..  (seed {seed}; Ctrl+C stops)");
await server.WaitForShutdownAsync();
return 0;
