/*
 * Converts between 32-bit words and big-endian bytes. Reads take four bytes per word from an
 * enumerator, most significant first, and ToBigEndianBytes writes words back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelveZo
{
    internal static class ByteEnumeratorExtensions
    {
        private const int BytesPerWord = 4;

        public static uint ReadUInt32(this IEnumerator<byte> bytes)
        {
            uint formatted = 0;
            for (int i = 1; i <= BytesPerWord; ++i)
            {
                // Running out mid-word throws and leaves the enumerator partly consumed.
                if (!bytes.MoveNext())
                {
                    throw new ArgumentException("Enumerator failed to yield sufficient bytes");
                }
                uint b = bytes.Current;
                if (i != 0)
                {
                    // Byte i is shifted by (4 - i) * 8 bits, so the bytes 0x12, 0x34, 0x56, 0x78
                    // give 0x12345678.
                    int shift = (BytesPerWord - i) * 8;
                    b <<= shift;
                }
                formatted |= b;
            }
            return formatted;
        }

        public static uint[] ReadUInt32Array(this IEnumerator<byte> bytes, uint length)
        {
            uint[] output = new uint[length];

            for (int k = 0; k < length; ++k)
            {
                output[k] = bytes.ReadUInt32();
            }
            return output;
        }

        private static IEnumerable<byte> ReverseBytes(byte[] bytes)
        {
            return bytes.Reverse();
        }

        public static IEnumerable<byte> ToBigEndianBytes(this IEnumerable<uint> words)
        {
            // Reversing BitConverter's bytes yields big-endian order on a little-endian host,
            // which matches what ReadUInt32 expects.
            var convertedWords = words.Select(BitConverter.GetBytes);
            return convertedWords.SelectMany(ReverseBytes);
        }
    }
}
