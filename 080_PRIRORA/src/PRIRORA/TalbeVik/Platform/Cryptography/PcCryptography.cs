using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Cryptography;
using TalbeVik.Platform;

namespace PRIRORA.TalbeVik.Platform.Cryptography
{
    /// <summary>
    /// Cryptography provider of a Windows PC: <see cref="ProtectionScope.Universal"/> data is AES-encrypted with the
    /// password, so it can be read on any machine; the per-product scopes use the Windows data protection API with
    /// the product family's salt, for this machine or for this user on this machine.
    /// </summary>
    public class PcCryptography : IProvidesCryptography
    {
        private readonly SeverityTraceSource trace;

        public PcCryptography(SeverityTraceSource trace)
        {
            this.trace = trace;
        }

        public string Encrypt(string input, string password = null, ProtectionScope protectionScope = ProtectionScope.Universal)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Encrypt ({0})", protectionScope);
            return protectionScope == ProtectionScope.Universal
                ? AesCryptography.Encrypt(input, password)
                : DpapiCryptography.Encrypt(input, password, protectionScope);
        }

        public string Decrypt(string input, string password = null, ProtectionScope protectionScope = ProtectionScope.Universal)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Decrypt ({0})", protectionScope);
            return protectionScope == ProtectionScope.Universal
                ? AesCryptography.Decrypt(input, password)
                : DpapiCryptography.Decrypt(input, password, protectionScope);
        }
    }
}
