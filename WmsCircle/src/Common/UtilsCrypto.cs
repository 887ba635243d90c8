using System.Text;

namespace WmsCircle;

public static class UtilsCrypto
{
    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 text, 32 characters.
    /// </summary>
    public static string MD5(string text)
    {
        return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
