/*
 * Turns a string into a Base64 blob protected with Windows DPAPI, and back again. Encrypt encodes
 * the text as UTF-16, pads it to a multiple of 16 bytes, protects it with entropy derived from the
 * caller's entropy string and a product-family salt, and then Base64-encodes the result. Decrypt
 * runs the same steps in reverse. A blob only decrypts with the same entropy string, scope and
 * product family, and, for CurrentUser scope, the same Windows user.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Options;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.UtilsLib;

namespace TalbeVik.Platform
{
    static class FunctionDictionary
    {
        /// <summary>
        /// Chosen once per process by product family in the static constructor and used as the
        /// PBKDF2 salt. Its length also sets the length of the derived entropy.
        /// </summary>
        static readonly byte[] Salt;

        static FunctionDictionary()
        {
            // Families are checked in order and the first match wins. If none matches,
            // PriroraAssert.Fail is called and Salt is left unassigned.
            if (Options.Options.IsBroadcastFamily)
                Salt = new byte[32]; // salt placeholder
            else if (Options.Options.IsLiveFamily)
                Salt = new byte[32]; // salt placeholder
            else if (Options.Options.IsDanteControllerFamily)
                Salt = new byte[32]; // salt placeholder
            else if (Options.Options.IsNetworkIoUpdaterFamily)
                Salt = new byte[32]; // salt placeholder
            else if (Options.Options.IsXlDeskFirmwareUpdaterFamily)
                Salt = new byte[32]; // salt placeholder
            else if (Options.Options.IsExercisesFamily)
                Salt = new byte[32]; // salt placeholder
            else if (Options.Options.IsGroupSnoopFamily)
                Salt = new byte[32]; // salt placeholder
            else if (Options.Options.IsDanteDotNetTestFamily)
                Salt = new byte[32]; // salt placeholder
            else if (Options.Options.IsDanteUpdateTestFamily)
                Salt = new byte[32]; // salt placeholder
            else if (Options.Options.IsControlRoomCoreFamily)
                Salt = new byte[32]; // salt placeholder
            else
                PriroraAssert.Fail("Unknown product family");
        }

        public static string Encrypt(string s, string optionalEntropy, ProtectionScope protectionScope)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Pad(Encoding.Unicode.GetBytes(s), 16), PrepareOptionalEntropyBytes(optionalEntropy), GetDataProtectionScope(protectionScope)));
        }

        // ReSharper disable once UnusedMethodReturnValue.Global
        public static string Decrypt(string s, string optionalEntropy, ProtectionScope protectionScope)
        {

            // Unprotect must receive the same entropy and scope that Encrypt used. The padding is
            // stripped only after DPAPI has returned the padded plaintext.
            byte[] d = Unpad(ProtectedData.Unprotect(Convert.FromBase64String(s), PrepareOptionalEntropyBytes(optionalEntropy), GetDataProtectionScope(protectionScope)));
            return Encoding.Unicode.GetString(d);
        }

        static DataProtectionScope GetDataProtectionScope(ProtectionScope protectionScope)
        {
            switch (protectionScope)
            {
                // Universal has no DPAPI counterpart and is rejected. CurrentUser and any unlisted
                // value map to the current user's scope.
                case ProtectionScope.Universal:
                    throw new ArgumentOutOfRangeException("protectionScope", "Universal protection scope not supported");
                case ProtectionScope.LocalMachine:
                    return DataProtectionScope.LocalMachine;
                case ProtectionScope.CurrentUser:
                default:
                    return DataProtectionScope.CurrentUser;
            }
        }

        /// <summary>
        /// Prepare salt bytes (use default if nothing set)
        /// </summary>
        static byte[] PrepareOptionalEntropyBytes(string optionalEntropy)
        {
            // A null entropy string is replaced by a fixed text, so null and that text yield the
            // same entropy. PBKDF2 with SHA-256 and 1000 iterations is deterministic, so Encrypt
            // and Decrypt derive identical bytes.
            using (Rfc2898DeriveBytes saltGenerator = 
                new Rfc2898DeriveBytes(optionalEntropy??"not provided", Salt, 1000, HashAlgorithmName.SHA256))
            {
                return saltGenerator.GetBytes(Salt.Length);
            }
        }

        /// <summary>
        /// Pad plaintext
        /// </summary>
        static byte[] Pad(byte[] plainText, int blockSize)
        {
            int inputCount = plainText.Length;

            // Determine number of bytes to pad (value of each byte of padding is the number of bytes of padding)
            int paddingBytes = blockSize - (inputCount % blockSize);

            // paddingBytes always lies between 1 and blockSize, and a whole block is added when
            // the input is already a multiple of it. For example, "abc" is 6 bytes in UTF-16 and
            // gets 10 bytes of padding, while an empty string gets 16. The count has to fit in the
            // single trailing byte.
            if (paddingBytes > 255)
            {
                throw new CryptographicException(string.Format("Invalid padding length supplied ({0})", paddingBytes));
            }

            int totalLength = inputCount + paddingBytes;

            byte[] paddedBuffer = new byte[totalLength]; // padded buffer

            Buffer.BlockCopy(plainText, 0, paddedBuffer, 0, inputCount);

            // The bytes between the data and the last byte are zero. For "abc", bytes 6 to 14 are
            // zero and byte 15 holds 10.
            for (int i = inputCount; i < totalLength - 1; i++)
            {
                paddedBuffer[i] = 0;
            }

            paddedBuffer[totalLength - 1] = (byte)paddingBytes;

            return paddedBuffer;
        }

        /// <summary>
        /// Unpad plaintext (trim)
        /// </summary>
        static byte[] Unpad(byte[] plainText)
        {
            int inputCount = plainText.Length;

            // This trailing byte, written by Pad, says how many bytes to drop. Only this byte is
            // read to find the length.
            byte paddingCount = plainText[inputCount - 1];

            if (paddingCount == 0 || paddingCount > inputCount)
            {
                throw new CryptographicException(string.Format("Invalid padding length received ({0})", paddingCount));
            }

            // In the "abc" case this is 16 - 10 = 6 bytes, the UTF-16 text that Decrypt turns back
            // into a string.
            int unpaddedLength = inputCount - paddingCount;

            byte[] unpaddedBuffer = new byte[unpaddedLength];

            Buffer.BlockCopy(plainText, 0, unpaddedBuffer, 0, unpaddedLength);

            return unpaddedBuffer;
        }
    }
}
