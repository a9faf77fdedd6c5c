/*
 * Holds one process-wide cryptography provider. SetCryptographyProvider asserts that none is set
 * yet and stores it. The CryptographyProvider getter asserts that one has been set, so setup must
 * happen once, before any use.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Cryptography
{
    public static class Cryptography
    {
        private static IProvidesCryptography _cryptographyProvider = null;

        public static IProvidesCryptography CryptographyProvider 
        {
            get
            {
                PriroraAssert.Assert(_cryptographyProvider != null, "You must set a cryptography provider if you want to use cryptography.");

                return _cryptographyProvider;
            }
            private set
            {
                _cryptographyProvider = value;
            }
        }

        public static void SetCryptographyProvider(IProvidesCryptography cryptographyProvider)
        {
            PriroraAssert.Assert(_cryptographyProvider == null, "A cryptography provider is already set.");

            _cryptographyProvider = cryptographyProvider;
        }
    }
}
