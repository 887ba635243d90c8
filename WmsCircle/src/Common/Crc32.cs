/*
 * Builds a 256-entry lookup table once, then folds each input byte through it to produce the
 * checksum.
 */
namespace WmsCircle;

/// <summary>
/// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320).
/// </summary>
public static class Crc32
{
    private static readonly uint[] Table = Enumerable.Range(0, 256).Select(n =>
    {
        var c = (uint)n;
        for (var k = 0; k < 8; k++)
        {
            c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        }
        return c;
    }).ToArray();

    public static uint ComputeChecksum(byte[] bytes)
    {
        var crc = 0xFFFFFFFF;
        foreach (var b in bytes)
        {
            crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }
        // The register starts at all ones and is inverted here, so empty input returns 0.
        return ~crc;
    }
}
