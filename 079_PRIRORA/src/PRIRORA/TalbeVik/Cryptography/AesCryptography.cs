/*
 * Encrypts and decrypts strings with AES under a key derived from a password, producing Base64
 * text. Encrypt writes a 4-byte IV length and the IV ahead of the ciphertext. Decrypt reads that
 * header back to restore the IV, then decrypts the rest. Both sides derive their keys with the
 * same shared salt, so a matching password is all a decryptor needs.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace PRIRORA.TalbeVik.Cryptography
{
    public static class AesCryptography
    {
        /// <summary>
        /// Every key derivation uses this salt and nothing changes it, so the same password always
        /// gives the same key.
        /// </summary>
        private static readonly byte[] salt = new byte[32];
        
        public static string Encrypt(string input, string password)
        {
            using (var aes = Aes.Create())
            {
                // With the default 256-bit key size this asks for 32 key bytes.
                aes.Key = DeriveKeyFromPassword(password, aes.KeySize / 8);

                using (var outputStream = new MemoryStream())
                {
                    WriteIVLengthAndIVToStream(aes.IV, outputStream);

                    using (var cryptoStream = new CryptoStream(outputStream, aes.CreateEncryptor(aes.Key, aes.IV), CryptoStreamMode.Write))
                    {
                        using (var streamWriter = new StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(input);
                        }

                        // The writer was disposed just above, which flushes the final padded block
                        // through the CryptoStream; reading the buffer before that would miss it.
                        return Convert.ToBase64String(outputStream.ToArray());
                    }
                }
            }
        }

        public static string Decrypt(string input, string password)
        {
            byte[] streamContents = Convert.FromBase64String(input);

            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKeyFromPassword(password, aes.KeySize / 8);

                using (var inputStream = new MemoryStream(streamContents))
                {
                    // Reading the header advances the stream, so the CryptoStream below starts at
                    // the first ciphertext byte.
                    aes.IV = ReadIVFromStream(inputStream);

                    using (var cryptoStream = new CryptoStream(inputStream, aes.CreateDecryptor(aes.Key, aes.IV), CryptoStreamMode.Read))
                    {
                        using (var streamReader = new StreamReader(cryptoStream))
                        {
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }
        }

        private static byte[] DeriveKeyFromPassword(string password, int requestedKeyLength)
        {
            // A null password is replaced by a fixed string, so null on both sides still yields
            // matching keys.
            using (var derivedBytes = new Rfc2898DeriveBytes(password ?? "not provided", salt))
            {
                return derivedBytes.GetBytes(requestedKeyLength);
            }
        }

        private static void WriteIVLengthAndIVToStream(byte[] IV, MemoryStream outputStream)
        {
            // BitConverter writes the length in the machine's byte order; a 16-byte AES IV makes a
            // 20-byte header.
            outputStream.Write(BitConverter.GetBytes(IV.Length), 0, 4);
            outputStream.Write(IV, 0, IV.Length);
        }

        private static byte[] ReadIVFromStream(MemoryStream inputStream)
        {
            var IVLengthAsArray = new byte[4];
            if (inputStream.Read(IVLengthAsArray, 0, IVLengthAsArray.Length) != IVLengthAsArray.Length)
            {
                throw new CryptographicException("Could not recover IV length from stream");
            }

            var IV = new byte[BitConverter.ToInt32(IVLengthAsArray, 0)];

            if (inputStream.Read(IV, 0, IV.Length) != IV.Length)
            {
                throw new CryptographicException("Could not recover IV from stream");
            }

            return IV;
        }
    }
}
