using System;
using System.Security.Cryptography;
using System.Text;
using Options;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.UtilsLib;

namespace TalbeVik.Platform
{
    /// <summary>
    /// Provides methods to protect data using the machine specific key
    /// </summary>
    internal static class StoreSite
    {
        /// <summary>
        /// Contains a product family specific entropy since these are the only assemblies that
        /// have an access to this class.
        /// </summary>
        private static readonly byte[] entropy;

        /// <summary>
        /// The first family flag that is true decides the entropy, in the order tested here. When
        /// no flag matches, PriroraAssert.Fail is called and this constructor assigns no entropy.
        /// DeriveEntropy then uses the field as its salt and its length.
        /// </summary>
        static StoreSite()
        {
            if(Options.Options.IsBroadcastFamily)
            {
                entropy = new byte[32];
            }
            else
            {
                if(Options.Options.IsLiveFamily)
                {
                    entropy = new byte[32];
                }
                else
                {
                    if(Options.Options.IsDanteControllerFamily)
                    {
                        entropy = new byte[32];
                    }
                    else
                    {
                        if(Options.Options.IsNetworkIoUpdaterFamily)
                        {
                            entropy = new byte[32];
                        }
                        else
                        {
                            if(Options.Options.IsXlDeskFirmwareUpdaterFamily)
                            {
                                entropy = new byte[32];
                            }
                            else
                            {
                                if(Options.Options.IsExercisesFamily)
                                {
                                    entropy = new byte[32];
                                }
                                else
                                {
                                    if(Options.Options.IsGroupSnoopFamily)
                                    {
                                        entropy = new byte[32];
                                    }
                                    else
                                    {
                                        if(Options.Options.IsDanteDotNetTestFamily)
                                        {
                                            entropy = new byte[32];
                                        }
                                        else
                                        {
                                            if(Options.Options.IsDanteUpdateTestFamily)
                                            {
                                                entropy = new byte[32];
                                            }
                                            else
                                            {
                                                if(Options.Options.IsControlRoomCoreFamily)
                                                {
                                                    entropy = new byte[32];
                                                }
                                                else
                                                {
                                                    PriroraAssert.Fail("Unknown product family");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Encrypts the supplied string using the secret provided by the .NET runtime based on the
        /// specified <see cref="ProtectionScope"/>
        /// </summary>
        /// <param name="clearText">The string to encrypt</param>
        /// <param name="extraEntropy">Optional: an extra entropy provided by the user of this method. If not provided, the default value is used.</param>
        /// <param name="protectionScope"><see cref="ProtectionScope"/></param>
        /// <returns>The encrypted data in a base64 encoded format string</returns>
        public static string SplitClient(string clearText, string extraEntropy, ProtectionScope protectionScope)
        {
            // Steps: UTF-16 bytes, padding to a 16-byte multiple, DPAPI protect, then base64.
            // UncheckGroup undoes them in reverse order and only succeeds with the same
            // extraEntropy, scope and product family entropy.
            return Convert.ToBase64String(ProtectedData.Protect(AddPadding(Encoding.Unicode.GetBytes(clearText), 16),
                DeriveEntropy(extraEntropy), ToDataProtectionScope(protectionScope)));
        }

        /// <summary>
        /// Decrypts the supplied byte array using the secret provided by the .NET runtime based on the
        /// specified <see cref="ProtectionScope"/>
        /// </summary>
        /// <param name="encryptedText">The string to decrypt, in base64 format</param>
        /// <param name="extraEntropy">Optional: an extra entropy provided by the user of this method. If not provided, the default value is used.</param>
        /// <param name="protectionScope"><see cref="ProtectionScope"/></param>
        /// <returns>The decrypted clear text</returns>
        public static string UncheckGroup(string encryptedText, string extraEntropy, ProtectionScope protectionScope)
        {
            // Unprotect throws CryptographicException when the entropy or scope differs from the
            // one used to encrypt, or when the data was produced for another user or machine.
            byte[] clearData = RemovePadding(ProtectedData.Unprotect(Convert.FromBase64String(encryptedText),
                DeriveEntropy(extraEntropy), ToDataProtectionScope(protectionScope)));
            return Encoding.Unicode.GetString(clearData);
        }

        /// <summary>
        /// Maps the supplied <see cref="ProtectionScope"/> to <see cref="DataProtectionScope"/>
        /// </summary>
        /// <param name="protectionScope"></param>
        /// <returns></returns>
        private static DataProtectionScope ToDataProtectionScope(ProtectionScope protectionScope)
        {
            switch(protectionScope)
            {
                case ProtectionScope.ApplicationSpecificCombined:
                    // ApplicationSpecificCombined is rejected outright. Every value other than
                    // EntireMachine, including unlisted ones, maps to CurrentUser.
                    throw new ArgumentOutOfRangeException("protectionScope", "Universal protection scope not supported");
                case ProtectionScope.EntireMachine:
                    return DataProtectionScope.LocalMachine;
                default:
                    return DataProtectionScope.CurrentUser;
            }
        }

        /// <summary>
        /// Derives a machine independent key
        /// </summary>
        /// <param name="purpose">Contains some extra information that makes this method call
        /// specific to this situation</param>
        /// <returns></returns>
        private static byte[] DeriveEntropy(string purpose)
        {
            // A null purpose is replaced by a fixed string, so null and "not provided" yield the
            // same entropy. Changing the password, salt, iteration count (1000) or hash (SHA256)
            // makes all previously protected data unreadable.
            using(Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(purpose ?? "not provided",
                entropy,
                1000, HashAlgorithmName.SHA256))
            {
                // The derived entropy has the same length as the family entropy: 32 bytes.
                return deriveBytes.GetBytes(entropy.Length);
            }
        }
        
        /// <summary>
        /// Pads the supplied data with zero bytes up to a multiple of the block size,
        /// the last byte holding the padding length
        /// </summary>
        /// <param name="data"></param>
        /// <param name="blockSize"></param>
        /// <returns></returns>
        private static byte[] AddPadding(byte[] data, int blockSize)
        {
            int dataLength = data.Length;
            // Padding is always between 1 and blockSize bytes, even when the data is already
            // aligned. With blockSize 16, 10 bytes get 6 and 16 bytes get 16, for 32 in total.
            // This guarantees a length byte to read back.
            int paddingLength = blockSize - dataLength % blockSize;
            // This can only trigger when blockSize exceeds 255, because the length must fit in the
            // single trailing byte.
            if(paddingLength > byte.MaxValue)
            {
                throw new CryptographicException(string.Format("Invalid padding length supplied ({0})", paddingLength));
            }
            int paddedLength = dataLength + paddingLength;
            byte[] padded = new byte[paddedLength];
            Buffer.BlockCopy(data, 0, padded, 0, dataLength);
            for(int index = dataLength; index < (paddedLength - 1); index++)
            {
                padded[index] = 0;
            }
            // The trailing byte stores the padding count, including itself. RemovePadding strips
            // exactly that many bytes.
            padded[paddedLength - 1] = (byte) paddingLength;
            return padded;
        }

        /// <summary>
        /// Removes the padding bytes from the supplied byte array
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static byte[] RemovePadding(byte[] data)
        {
            int dataLength = data.Length;
            // An empty array throws IndexOutOfRangeException here before the length check runs.
            byte paddingLength = data[dataLength - 1];
            // Only the trailing count is validated; the zero filler bytes before it are not
            // checked.
            if(paddingLength == 0 || paddingLength > dataLength)
            {
                throw new CryptographicException(string.Format("Invalid padding length received ({0})", paddingLength));
            }
            int clearLength = dataLength - paddingLength;
            byte[] clear = new byte[clearLength];
            Buffer.BlockCopy(data, 0, clear, 0, clearLength);
            return clear;
        }
    }
}
