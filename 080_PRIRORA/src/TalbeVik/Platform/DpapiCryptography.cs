namespace TalbeVik.Platform
{
    using PRIRORA.Options;
    using PRIRORA.TalbeVik.Cryptography;
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Provides helper functionality to protect settings that contain sensitive information.
    /// </summary>
    internal static class DpapiCryptography
    {
        private static readonly byte[] salt;

        static DpapiCryptography()
        {
            // Select the salt of the product family
            if (Options.IsBroadcastFamily)
                salt = new byte[32]; // placeholder salt
            else if (Options.IsLiveFamily)
                salt = new byte[32]; // placeholder salt
            else if (Options.IsDanteControllerFamily)
                salt = new byte[32]; // placeholder salt
            else if (Options.IsNetworkIoUpdaterFamily)
                salt = new byte[32]; // placeholder salt
            else if (Options.IsXlDeskFirmwareUpdaterFamily)
                salt = new byte[32]; // placeholder salt
            else if (Options.IsExercisesFamily)
                salt = new byte[32]; // placeholder salt
            else if (Options.IsGroupSnoopFamily)
                salt = new byte[32]; // placeholder salt
            else if (Options.IsDanteDotNetTestFamily)
                salt = new byte[32]; // placeholder salt
            else if (Options.IsDanteUpdateTestFamily)
                salt = new byte[32]; // placeholder salt
            else if (Options.IsControlRoomCoreFamily)
                salt = new byte[32]; // placeholder salt
            else
                PriroraAssert.Fail("Unknown product family");
        }

        /// <summary>
        /// Protects input string and returns an encrypted string representation of the input string.
        /// </summary>
        /// <param name="plainText">The string to protect.</param>
        /// <param name="entropyValue">A constant value used for calculating the entropy.</param>
        /// <param name="protectionScope">The scope of the symmetric encryption key.</param>
        /// <returns>Encypted string representation of input.</returns>
        public static string Encrypt(string plainText, string entropyValue, ProtectionScope protectionScope)
        {
            // Encrypt string using DPAPI
            return Convert.ToBase64String(ProtectedData.Protect(Pad(Encoding.Unicode.GetBytes(plainText), 16), GetEntropy(entropyValue), ToDataProtectionScope(protectionScope)));
        }

        /// <summary>
        /// Unprotects the input encrypted string and returns decrypted text content of the string.
        /// </summary>
        /// <param name="encryptedText">The string to unprotect.</param>
        /// <param name="entropyValue">A constant value used for calculating the entropy.</param>
        /// <param name="protectionScope">The scope of the symmetric encryption key.</param>
        /// <returns>Decypted text content of input encrypted string.</returns>
        public static string Decrypt(string encryptedText, string entropyValue, ProtectionScope protectionScope)
        {
            // Decrypt string using DPAPI
            var decrypted = Unpad(ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), GetEntropy(entropyValue), ToDataProtectionScope(protectionScope)));

            return Encoding.Unicode.GetString(decrypted);
        }

        #region Private methods

        /// <summary>
        /// Translates protection scope enumerator.
        /// </summary>
        /// <param name="protectionScope">The protection scope enumerator to translate.</param>
        /// <returns>Translated DPAPI encryption scope.</returns>
        private static DataProtectionScope ToDataProtectionScope(ProtectionScope protectionScope)
        {
            switch (protectionScope)
            {
                case ProtectionScope.Universal:
                    // Universal has no DPAPI counterpart, so it is rejected instead of being
                    // mapped to another scope.
                    throw new ArgumentOutOfRangeException("protectionScope", "Universal protection scope not supported");
                case ProtectionScope.PerProductPerMachine:
                    return DataProtectionScope.LocalMachine;
                case ProtectionScope.PerProductPerUserPerMachine:
                // Any value not listed falls back to per-user protection.
                default:
                    return DataProtectionScope.CurrentUser;
            }
        }

        /// <summary>
        /// Gets a suitable salt enchanced entropy.
        /// </summary>
        /// <param name="entropyValue">The value the entropy is derived from.</param>
        /// <returns>Derived entropy salt.</returns>
        private static byte[] GetEntropy(string entropyValue)
        {
            // PBKDF2 over SHA-256 with 1000 iterations; a null value is replaced by a fixed string
            // so callers passing null still get entropy that is the same every time.
            using (var rfcGenerator = new Rfc2898DeriveBytes(entropyValue ?? "not provided", salt, 1000, HashAlgorithmName.SHA256))
            {
                // The entropy is as long as the salt, 32 bytes for each family.
                return rfcGenerator.GetBytes(salt.Length);
            }
        }

        /// <summary>
        /// Pads a plain text data for CBC encryption.
        /// </summary>
        /// <param name="data">The data to pad.</param>
        /// <param name="blockSize">The block size to pad the data to.</param>
        /// <returns>Padded plain text.</returns>
        private static byte[] Pad(byte[] data, int blockSize)
        {
            // Obtain the padding length
            var dataLen = data.Length;
            // Padding is always between 1 and blockSize, so data of exact block length still gets
            // a full extra block; 20 bytes with block 16 becomes 32 with 12 as the last byte.
            var padding = blockSize - (dataLen % blockSize);

            // The padding length is stored in a single byte
            if (padding > 255)
            {
                throw new CryptographicException(string.Format("Invalid padding length supplied ({0})", padding));
            }

            // Recalculate data length
            var newDataLen = dataLen + padding;

            // Allocate new buffer with calculated data length
            var retVal = new byte[newDataLen];

            // Copy actual data into newly allocated buffer
            Buffer.BlockCopy(data, 0, retVal, 0, dataLen);

            // Set padding bytes to 0x00
            for (int i = dataLen; i < newDataLen - 1; ++i)
                retVal[i] = 0x0;

            // Set pad length to last byte
            retVal[newDataLen - 1] = (byte)padding;

            // Return padded buffer
            return retVal;
        }

        /// <summary>
        /// Cleans a padded plain text data after CBC decryption.
        /// </summary>
        /// <param name="data">The data to clean.</param>
        /// <returns>Clean plain text.</returns>
        private static byte[] Unpad(byte[] data)
        {
            // Obtain the padded length
            var dataLen = data.Length;

            // Empty input makes this index -1 and throws IndexOutOfRangeException rather than
            // CryptographicException.
            var paddingDataLen = data[dataLen - 1];
            // A pad length of zero or one longer than the buffer cannot come from Pad, so it is
            // rejected before any bytes are removed.
            if (paddingDataLen == 0x0 || paddingDataLen > dataLen)
            {
                throw new CryptographicException(string.Format("Invalid padding length received ({0})", paddingDataLen));
            }

            // Do not validate the padding, just clean it

            // Calculate the unpadding length
            var newDataLen = dataLen - paddingDataLen;

            // Allocate new buffer with calculated unpadded length
            var retVal = new byte[newDataLen];

            // Copy actual data into newly allocated buffer
            Buffer.BlockCopy(data, 0, retVal, 0, newDataLen);

            return retVal;
        }
        #endregion
    }
}
