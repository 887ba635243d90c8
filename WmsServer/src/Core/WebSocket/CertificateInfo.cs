/*
 * Copies the identifying fields of an X509 certificate and the subjects of its validation chain
 * into plain properties, then renders them as indented text lines for a log.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace WmsServer.Core.WebSocket;

/// <summary>
/// The server certificate's fields and its chain, for logging.
/// </summary>
public class CertificateInfo
{
    public string Subject { get; set; }
    public string Issuer { get; set; }
    public string SerialNumber { get; set; }
    public DateTime NotBefore { get; set; }
    public DateTime NotAfter { get; set; }
    public string Thumbprint { get; set; }
    public int Version { get; set; }
    /// <summary>
    /// Starts empty, so an instance created without FromCertificate prints no Chain lines.
    /// </summary>
    public List<string> Chain { get; set; } = [];

    /// <summary>
    /// A null chain yields an empty Chain list; otherwise each element's subject is kept in
    /// ChainElements order.
    /// </summary>
    public static CertificateInfo FromCertificate(X509Certificate2 cert, X509Chain? chain)
    {
        return new CertificateInfo
        {
            Subject = cert.Subject,
            Issuer = cert.Issuer,
            SerialNumber = cert.SerialNumber,
            NotBefore = cert.NotBefore,
            NotAfter = cert.NotAfter,
            Thumbprint = cert.Thumbprint,
            Version = cert.Version,
            Chain = chain?.ChainElements.Select(e => e.Certificate.Subject).ToList() ?? []
        };
    }

    public override string ToString()
    {
        var text = new StringBuilder()
            .AppendLine($"  Subject: {Subject}")
            .AppendLine($"  Issuer: {Issuer}")
            .AppendLine($"  Serial Number: {SerialNumber}")
            .AppendLine($"  Not Before: {NotBefore}")
            .AppendLine($"  Not After: {NotAfter}")
            .AppendLine($"  Thumbprint: {Thumbprint}")
            .AppendLine($"  Version: {Version}");
        // Each chain subject gets its own line after the seven field lines, all indented by two
        // spaces.
        foreach (var subject in Chain)
        {
            text.AppendLine($"  Chain: {subject}");
        }
        return text.ToString();
    }
}
