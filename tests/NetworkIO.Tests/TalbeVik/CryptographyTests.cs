using System.Diagnostics;
using System.Security.Cryptography;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.TalbeVik.Platform.Cryptography;
using Xunit;

namespace NetworkIO.Tests.TalbeVik
{
    public class CryptographyTests
    {
        [Fact]
        public void UniversalScopeRoundTripsWithThePasswordOnly()
        {
            IProvidesCryptography provider = new PcCryptography(new SeverityTraceSource("PcCryptography", SourceLevels.Information));

            string secret = provider.Encrypt("device password", "key");

            Assert.NotEqual("device password", secret);
            Assert.Equal("device password", provider.Decrypt(secret, "key"));
            // Another password fails the padding check, or (rarely) passes it with other text.
            string other;
            try
            {
                other = provider.Decrypt(secret, "other key");
            }
            catch (CryptographicException)
            {
                other = null;
            }
            Assert.NotEqual("device password", other);
        }
    }
}
