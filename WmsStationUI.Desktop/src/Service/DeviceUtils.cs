/*
 * Supplies the device identifier and local IPv4 address for the helpers registered through
 * DesktopUtils.Register. On macOS the raw identifier is the hardware platform UUID, read through
 * IOKit and CoreFoundation P/Invoke calls; on Windows and Linux it comes from
 * DesktopUtils.GetDeviceId. Any non-empty raw identifier is then hashed and cut to 12 characters:
 * its CRC-32 in hex followed by the start of the hash. The local address comes from a DNS lookup
 * of the host name, with a scan of active adapters as fallback.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using WmsCircle;
using WmsServer.Utils;

namespace WmsStationUI.Desktop.Service;

/// <summary>
/// IOKit返回值枚举
/// </summary>
public enum IOReturn : uint
{
    /// <summary>
    /// Only the zero value is tested in GetMacUuid; any other code is just formatted into an
    /// exception message by name, or as a number if undefined.
    /// </summary>
    Success = 0,
    Error = 1,
    NoMemory = 2,
    NoDevice = 3,
    NotPrivileged = 4,
    BadArgument = 5,
    DeviceBusy = 6,
    StillOpen = 7,
    NotOpen = 8,
    NotReadable = 9,
    NotWritable = 10,
    NotAligned = 11,
    BadMessageID = 12,
    Timeout = 13,
    NoBandwidth = 14,
    NotSupported = 15,
    NoResources = 16,
    InternalError = 17,
    InvalidRequest = 18,
    Pending = 19,
    SerializationFailure = 20,
    NotInteractive = 21,
    NoCompletion = 22,
    InvalidState = 23,
    NoData = 24,
    WouldBlock = 25,
    InvalidConfiguration = 26,
    MultipleModes = 27,
    AlreadyOpen = 28,
    LimitExceeded = 29,
    NotPermitted = 30,
    NoMethod = 31,
    IsOpen = 32,
    InvalidAddress = 33,
    ProtocolError = 34,
    InvalidProperty = 35,
    NoAgree = 36,
    Busy = 37,
    NotResponding = 38,
    IsWriteOnce = 39,
    InvalidSource = 40,
    CommandIsUnavailable = 41,
    NoChoice = 42,
    BufferTooSmall = 43,
    MissingComponent = 44,
    InvalidIndex = 45,
    InvalidKey = 46,
    VersionError = 47,
    RevisionError = 48,
    Waking = 49,
    NotReady = 50,
    DeviceDetached = 51,
    NoPower = 52,
    Failed = 53,
    InvalidNotification = 54,
    NoDataAvailable = 55,
    DataLost = 56,
    DataCorrupted = 57,
    NoDeviceServer = 58,
    NoMemoryForState = 59,
    ExistingElements = 60,
    RequestAborted = 61,
    ConfigurationChangeFailed = 62,
    StateUndefined = 63,
    ServiceIsInvalid = 64,
    NoUser = 65,
    InvalidService = 66,
    MissingService = 67,
    InvalidSessionID = 68,
    InvalidTransactionID = 69,
    InvalidUserID = 70,
    NotificationTimeout = 71,
    InvalidNotificationPort = 72,
    InvalidMsgID = 73,
    InvalidClient = 74,
    TimedOut = 75,
    NotAllowed = 76,
    ServiceClosed = 77,
    InvalidQueueID = 78,
    QueueFull = 79,
    SrvNotRunning = 80,
    NoReply = 81,
    ServerTerminated = 82,
    NotSupportedInState = 83,
    NoBudgetForOperation = 84,
    ExistingClients = 85,
    TimeoutOccurred = 86,
    InvalidClientID = 87,
    ServiceUnavailable = 88,
    NotImplemented = 89,
    DataUnavailable = 90,
    InvalidContextID = 91,
    InvalidTypeID = 92,
    InvalidServiceSize = 93,
    ServiceNotActive = 94,
    BackingStoreFailure = 95,
    TheRequestIsNotSupported = 96,
    InvalidPointer = 97,
    TypeMismatch = 98,
    InvalidArgument = 99,
    EntryNotFound = 100,
    KeyNotFound = 101,
    InvalidHandle = 102,
    InvalidPOSIXSignature = 103,
    InvalidSemaphore = 104,
    InvalidNotificationRequest = 105,
    InvalidMachPort = 106,
    InvalidRight = 107,
    InvalidHostPrivilege = 108,
    InvalidName = 109,
    InvalidTask = 110,
    InvalidThread = 111,
    InvalidReply = 112,
    InvalidWaitTime = 113,
    InvalidWakeTime = 114,
    InvalidMsgHeader = 115,
    InvalidMsgSize = 116,
    InvalidPolicy = 117,
    InvalidObject = 118,
    InvalidQueue = 119,
    SessionTerminated = 120,
    InvalidCredential = 121,
    InvalidGroup = 122,
    InvalidReadMode = 123,
    InvalidWriteMode = 124,
    InvalidSecurityMode = 125,
    NoAccess = 126,
    PrivilegeNotGranted = 127,
    InvalidServer = 128,
    ServerVersionMismatch = 129,
    InvalidServiceMask = 130,
    SomeValid = 131,
    NotAllValid = 132,
    InvalidSyncParam = 133,
    InvalidSelectParam = 134,
    InvalidRcvParam = 135,
    InvalidSndParam = 136,
    InvalidNotifyParam = 137,
    InvalidClockParam = 138,
    InvalidCmdParam = 139,
    InvalidWakeCap = 140,
    InvalidWakeMode = 141,
    InvalidMsg = 142,
    InvalidIoctlCmd = 143,
    InvalidIoctlDir = 144,
    InvalidIoctlPort = 145,
    InvalidIoctlNotify = 146,
    InvalidIoctlSize = 147,
    InvalidIoctlTimeout = 148,
    InvalidIoctlFlags = 149,
    InvalidIoctlCode = 150,
    InvalidIoctlData = 151,
    InvalidIoctlResult = 152,
    InvalidIoctlParam = 153,
    InvalidIoctlState = 154,
    InvalidIoctlVersion = 155,
    InvalidIoctlAlignment = 156,
    InvalidIoctlPriority = 157,
    InvalidIoctlReserved = 158,
    InvalidIoctlUnknown = 159,
    InvalidIoctlUnsupported = 160,
    InvalidIoctlDeprecated = 161,
    InvalidIoctlExperimental = 162,
    InvalidIoctlInternal = 163,
    InvalidIoctlExternal = 164,
    InvalidIoctlKernel = 165,
    InvalidIoctlUser = 166,
    InvalidIoctlDriver = 167,
    InvalidIoctlDevice = 168,
    InvalidIoctlBus = 169,
    InvalidIoctlProtocol = 170,
    InvalidIoctlInterface = 171,
    InvalidIoctlEndpoint = 172,
    InvalidIoctlChannel = 173,
    InvalidIoctlQueue = 174,
    InvalidIoctlBuffer = 175,
    InvalidIoctlTimeoutValue = 176,
    InvalidIoctlTimeoutUnit = 177,
    InvalidIoctlTimeoutType = 178
}

/// <summary>
/// Holds no state, so every call queries the OS again.
/// </summary>
public class DeviceUtils : IDeviceUtils
{
    /// <summary>
    /// Every CoreFoundation string conversion here uses this one encoding.
    /// </summary>
    private enum CFStringEncoding : uint
    {
        kCFStringEncodingUTF8 = 0x08000100
    }

    /// <summary>
    /// Passed as the bootstrap port argument of IOMasterPort.
    /// </summary>
    private const uint MACH_PORT_NULL = 0;

    /// <summary>
    /// Bound by absolute framework paths, these resolve only on macOS; GetDeviceId reaches them
    /// only after its OSX check.
    /// </summary>
    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOMasterPort")]
    private static extern IOReturn IOMasterPort(uint bootstrapPort, out IntPtr masterPort);

    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOServiceMatching")]
    private static extern IntPtr IOServiceMatching(string name);

    /// <summary>
    /// IOKit consumes one reference to the matching dictionary, so GetMacUuid releases the iterator
    /// but never the dictionary.
    /// </summary>
    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOServiceGetMatchingServices")]
    private static extern IOReturn IOServiceGetMatchingServices(
        IntPtr masterPort, IntPtr matchingDictionary, out IntPtr iterator);

    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOIteratorNext")]
    private static extern IntPtr IOIteratorNext(IntPtr iterator);

    /// <summary>
    /// Returns a new CF object owned by the caller, hence the CFRelease once its text has been
    /// copied.
    /// </summary>
    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IORegistryEntryCreateCFProperty")]
    private static extern IntPtr IORegistryEntryCreateCFProperty(
        IntPtr entry, IntPtr key, IntPtr allocator, uint options);

    /// <summary>
    /// Returns a pointer into the CFString's own storage, or zero when no direct buffer in that
    /// encoding is available; it stays valid only while the CFString is alive.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetCStringPtr")]
    private static extern IntPtr CFStringGetCStringPtr(IntPtr theString, CFStringEncoding encoding);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRelease")]
    private static extern void CFRelease(IntPtr cf);

    [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit", EntryPoint = "IOObjectRelease")]
    private static extern void IOObjectRelease(IntPtr service);

    /// <summary>
    /// Returns a CFString owned by the caller; GetMacUuid releases the key right after its lookup.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringCreateWithCString")]
    private static extern IntPtr CFStringCreateWithCString(IntPtr allocator, string cStr, CFStringEncoding encoding);


    /// <summary>
    /// Worked trace: if the uppercased hash starts "ABCD" and its CRC-32 is 0x1A2B, "X" gives
    /// "1A2B", padding gives "00001A2B", and the result is "00001A2BABCD". An OS matching none of
    /// the checks, or an empty raw id, returns empty without hashing; the macOS failure value
    /// "Unknown" is not empty, so it is hashed like any other id.
    /// </summary>
    public string GetDeviceId()
    {
        string id = "";
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            id = GetMacUuid();
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            id = DesktopUtils.GetDeviceId();
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            id = DesktopUtils.GetDeviceId();

        // 帮WmsCircle下发加密和CRC
        if (id != "")
        {
            // Uppercasing comes before the CRC because the checksum covers these exact UTF-8
            // bytes; a lowercase hash would give a different CRC.
            id = UtilsCrypto.MD5(id).ToUpper();
            uint crc = Crc32.ComputeChecksum(System.Text.Encoding.UTF8.GetBytes(id));
            // After PadLeft the CRC text has eight characters, so appending the hash supplies the
            // four more that the 12-character cut needs.
            string CrcStr = crc.ToString("X").PadLeft(8, '0');
            // crc32 长度可能小于12位, 考虑补足
            if (CrcStr.Length < 12)
            {
                CrcStr += id ;
            }
            // Substring throws unless the combined string reaches 12 characters, which holds when
            // the hashed id has at least four.
            id = CrcStr.Substring(0, 12);
        }
        return id;
    }


    /// <summary>
    /// Returns the first IPv4 address found and ignores IPv6; on a machine with several adapters
    /// the winner depends on the order the OS lists addresses.
    /// </summary>
    public string GetLocalIp()
    {
        // Method 1: Using Dns.GetHostEntry (original)
        try
        {
            // Resolving the machine's own name can list loopback or virtual-adapter addresses, and
            // the first IPv4 one is returned as it is.
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are only written to the console so that the adapter scan below still runs.
            Console.WriteLine($"Error getting local IP via DNS: {ex.Message}");
        }

        // Method 2: Using NetworkInterface (alternative)
        try
        {
            // Reached when DNS failed or listed no IPv4 address; only Up, non-loopback adapters
            // are scanned.
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    nic.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (var addr in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            return addr.Address.ToString();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error getting local IP via network interfaces: {ex.Message}");
        }

        // Returned when neither method finds an IPv4 address, so callers get this value instead of
        // an exception.
        return "0.0.0.0";
    }

    /// <summary>
    /// Reads the IOPlatformUUID property of the first IOPlatformExpertDevice service; any failed
    /// step throws and is caught below, so the method returns "Unknown" rather than throwing.
    /// </summary>
    private string GetMacUuid()
    {
        try
        {
            // 第一步：获取 IOMasterPort（对应C语言第1步）
            IntPtr masterPort = IntPtr.Zero;
            // The IOReturn is cast to uint and any nonzero value counts as failure.
            var ret = IOMasterPort(MACH_PORT_NULL, out masterPort);
            if ((uint)ret != 0)
                throw new Exception($"Failed to get master port: {ret}");

            // 第二步：获取 IOServiceMatching（对应C语言第2步）
            IntPtr matchingDict = IOServiceMatching("IOPlatformExpertDevice");
            if (matchingDict == IntPtr.Zero)
                throw new Exception("Failed to get matching dictionary");

            // 第三步：获取 iterator（对应C语言第3步）
            IntPtr iterator = IntPtr.Zero;
            ret = IOServiceGetMatchingServices(masterPort, matchingDict, out iterator);
            if ((uint)ret != 0)
                throw new Exception($"Failed to get matching services: {ret}");

            // 第四步：获取服务（对应C语言第4步）
            IntPtr service = IOIteratorNext(iterator);
            // Only the first matching service is read; the iterator is not advanced again.
            if (service == IntPtr.Zero)
                throw new Exception("Failed to get service");

            // 第五步：获取 UUID 属性（对应C语言第5步）
            IntPtr key = CFSTR("IOPlatformUUID");
            // A null allocator selects the default allocator, and zero options request the
            // property without extra flags.
            IntPtr uuidCfString = IORegistryEntryCreateCFProperty(service, key, IntPtr.Zero, 0);
            // The key is released straight after the lookup and before the null check, so it is
            // freed even when the property is missing.
            CFRelease(key);
            if (uuidCfString == IntPtr.Zero)
                throw new Exception("Failed to get UUID property");

            // 第六步：转换 CFString 为 C#字符串（对应C语言第6步）
            string? uuid = CFStringToString(uuidCfString);

            // 释放资源（关键：避免内存泄漏，对应C语言第7步）
            CFRelease(uuidCfString);
            // The service and iterator are released only on the success path, after the UUID text
            // has been copied.
            IOObjectRelease(service);
            IOObjectRelease(iterator);

            // A UUID of at least 36 characters, the length of the hyphenated form, is hashed here
            // and then hashed again in GetDeviceId; shorter text, empty included, goes back
            // unhashed.
            if (!string.IsNullOrEmpty(uuid) && uuid.Length>= 36)
            {
                uuid = UtilsCrypto.MD5(uuid).ToUpper();
            }
            return uuid;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error getting device ID: {ex.Message}");
            // "Unknown" is not empty, so GetDeviceId still turns it into a 12-character id, the
            // same one on every Mac that fails here.
            return "Unknown";
        }
    }

    /// <summary>
    /// Allocates a new CFString with the default allocator on each call; the caller owns it and
    /// must pass it to CFRelease.
    /// </summary>
    private static IntPtr CFSTR(string str)
    {
        return CFStringCreateWithCString(IntPtr.Zero, str, CFStringEncoding.kCFStringEncodingUTF8);
    }

    private static string? CFStringToString(IntPtr cfString)
    {
        // The pointer refers to storage owned by cfString, so PtrToStringAnsi must copy the text
        // before the caller releases cfString.
        IntPtr cString = CFStringGetCStringPtr(cfString, CFStringEncoding.kCFStringEncodingUTF8);
        if (cString != IntPtr.Zero)
        {
            return Marshal.PtrToStringAnsi(cString);
        }
        // A zero pointer yields empty rather than null, which leads GetDeviceId to return an empty
        // id without hashing.
        return string.Empty;
    }
}
