using System;
using System.Security.Cryptography;
using System.Text;

using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.UtilsLib;

namespace TalbeVik.Platform
{
    /// <summary>
    /// Protects and recovers text with the Windows data protection API, using a secret as extra entropy.
    /// </summary>
    internal static class WindowManager
    {
        // Salt used to derive the entropy from the secret, chosen per product family.
        private static readonly byte[] salt;

        /// <summary>
        /// The first family that matches sets the salt. If no family matches, the assert fires and
        /// salt stays null, so HashSecret would fail later.
        /// </summary>
        static WindowManager()
        {
            if (Options.Options.IsBroadcastFamily)
            {
                // Every salt is 32 bytes, and HashSecret derives as many bytes as the salt holds,
                // so the entropy is 32 bytes.
                salt = new byte[32];
                return;
            }
            if (Options.Options.IsLiveFamily)
            {
                salt = new byte[32];
                return;
            }
            if (Options.Options.IsDanteControllerFamily)
            {
                salt = new byte[32];
                return;
            }
            if (Options.Options.IsNetworkIoUpdaterFamily)
            {
                salt = new byte[32];
                return;
            }
            if (Options.Options.IsXlDeskFirmwareUpdaterFamily)
            {
                salt = new byte[32];
                return;
            }
            if (Options.Options.IsExercisesFamily)
            {
                salt = new byte[32];
                return;
            }
            if (Options.Options.IsGroupSnoopFamily)
            {
                salt = new byte[32];
                return;
            }
            if (Options.Options.IsDanteDotNetTestFamily)
            {
                salt = new byte[32];
                return;
            }
            if (Options.Options.IsDanteUpdateTestFamily)
            {
                salt = new byte[32];
                return;
            }
            if (Options.Options.IsControlRoomCoreFamily)
            {
                salt = new byte[32];
                return;
            }
            PriroraAssert.Fail("Unknown product family");
        }

        #region Public methods

        /// <summary>
        /// Protects the text using the specified secret and protection scope.
        /// </summary>
        /// <param name="cleartextData">Clear text.</param>
        /// <param name="secret">The secret.</param>
        /// <param name="protectionScope">The protection scope.</param>
        /// <returns>The protected data as base64.</returns>
        public static string ProcessTextFile(string cleartextData, string secret, ProtectionScope protectionScope)
        {
            // Encoding.Unicode is UTF-16 little-endian, two bytes per character; decoding has to
            // use the same encoding.
            byte[] UTF16Data = Encoding.Unicode.GetBytes(cleartextData);
            // Padding always adds between 1 and 16 bytes. For example, 5 characters give 10 bytes,
            // padded to 16 with a last byte of 6. 32 bytes gain a full block of 16, ending in 16.
            // Because of this, Unpad can always read a length from the last byte.
            byte[] UTF16DataPadded = Pad(UTF16Data, 16);
            // Recovery needs the same secret, the same product-family salt and the same scope.
            // Machine scope lets any account on this machine unprotect the data.
            byte[] protectedData = ProtectedData.Protect(UTF16DataPadded, HashSecret(secret), ToDataProtectionScope(protectionScope));
            return Convert.ToBase64String(protectedData);
        }

        /// <summary>
        /// Recovers text using the specified secret and protection scope.
        /// </summary>
        /// <param name="protectedText">The protected text.</param>
        /// <param name="secret">The secret.</param>
        /// <param name="protectionScope">The protection scope.</param>
        /// <returns>The clear text.</returns>
        public static string BatchBuildPackage(string protectedText, string secret, ProtectionScope protectionScope)
        {
            // Bad base64 throws FormatException here. A wrong secret or scope makes Unprotect
            // throw CryptographicException.
            byte[] protectedData = Convert.FromBase64String(protectedText);
            byte[] UTF16DataPadded = ProtectedData.Unprotect(protectedData, HashSecret(secret), ToDataProtectionScope(protectionScope));
            byte[] UTF16Data = Unpad(UTF16DataPadded);
            return Encoding.Unicode.GetString(UTF16Data);
        }
        #endregion
        #region Private methods

        private static DataProtectionScope ToDataProtectionScope(ProtectionScope protectionScope)
        {
            switch (protectionScope)
            {
                case ProtectionScope.Universal:
                    // Universal has no matching Windows data protection scope, so it is rejected.
                    throw new ArgumentOutOfRangeException("protectionScope", "Universal protection scope not supported");
                case ProtectionScope.MachineStore:
                    return DataProtectionScope.LocalMachine;
                case ProtectionScope.UserStore:
                    return DataProtectionScope.CurrentUser;
                default:
                    // Any other value falls back to the current user scope.
                    return DataProtectionScope.CurrentUser;
            }
        }

        /// <summary>
        /// Hashes the secret using PBKDF2.
        /// </summary>
        /// <param name="secret">The secret.</param>
        /// <returns>The derived bytes.</returns>
        private static byte[] HashSecret(string secret)
        {
            // A null secret is replaced by fixed text, so null and that literal text produce the
            // same entropy. PBKDF2 runs with 1000 iterations of SHA-256.
            using (Rfc2898DeriveBytes Rfc2898DeriveBytes = new Rfc2898DeriveBytes(secret ?? "not provided", salt, 1000, HashAlgorithmName.SHA256))
            {
                return Rfc2898DeriveBytes.GetBytes(salt.Length);
            }
        }

        /// <summary>
        /// Padds the buffer to a multiple of paddingLength.
        /// </summary>
        /// <param name="clearBuffer">The clear buffer.</param>
        /// <param name="paddingLength">Length of the padding.</param>
        /// <returns>The padded buffer.</returns>
        private static byte[] Pad(byte[] clearBuffer, int paddingLength)
        {
            int originalLength = clearBuffer.Length;
            int remainder = (paddingLength - (originalLength % paddingLength));
            // The remainder is at most paddingLength, so this can only trigger when paddingLength
            // is above 255. The count must fit in the single trailing byte.
            if (remainder > Byte.MaxValue)
            {
                throw new CryptographicException(string.Format("Invalid padding length supplied ({0})", remainder));
            }
            int paddedLength = (originalLength + remainder);
            byte[] paddedBuffer = new byte[paddedLength];

            Buffer.BlockCopy(clearBuffer, 0, paddedBuffer, 0, originalLength);

            //Set unset array elements to 0
            for (int i = originalLength; i < paddedLength - 1; ++i)
            {
                paddedBuffer [i] = 0;
            }

            paddedBuffer [paddedLength - 1] = (byte)remainder;

            return paddedBuffer;
        }

        /// <summary>
        /// Unpads the specified clear paddedBuffer.
        /// </summary>
        /// <param name="paddedBuffer">The clear paddedBuffer.</param>
        /// <returns>The unpadded buffer.</returns>
        private static byte[] Unpad(byte[] paddedBuffer)
        {
            int paddedLength = paddedBuffer.Length;
            // The last byte holds the number of padding bytes. Zero or more than the buffer length
            // means the data was not produced by Pad.
            byte paddingLength = paddedBuffer[paddedLength - 1];
            if (paddingLength == 0 || paddingLength > paddedLength)
            {
                throw new CryptographicException(string.Format("Invalid padding length received ({0})", paddingLength));
            }

            // Only the trailing count is used; the fill bytes before it are not checked.
            int unpaddedLength = (paddedLength - paddingLength);
            byte[] clearPadded = new byte[unpaddedLength];
            Buffer.BlockCopy(paddedBuffer, 0, clearPadded, 0, unpaddedLength);
            return clearPadded;
        }
        #endregion
    }
}
