/*
 * Packs the first 32 bytes of an owner name into eight words and unpacks them again; GroupCodec
 * places these words between the id and the level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class OutlineService
    {
        public const ushort WordLength = 8;
        
        public static IEnumerable<uint> Encode(OwnerName ownerName)
        {
            PriroraAssert.Assert(ownerName != null);
            return Enumerable.Range(0, WordLength).Select(index =>
            {
                var wordBytes = new byte[4];
                Array.Copy(ownerName.AsciiBytes, index * 4, wordBytes, 0, 4);
                // On a little-endian host this reverse makes the first byte the most significant,
                // so bytes 01 02 03 04 give 0x01020304 and keep their order once written
                // big-endian.
                Array.Reverse(wordBytes);
                return BitConverter.ToUInt32(wordBytes, 0);
            });
        }
        
        public static OwnerName Decode(BinaryReader reader, out byte[] nameBytes)
        {
            PriroraAssert.Assert(reader != null);
            nameBytes = Enumerable.Range(0, WordLength).SelectMany(_ => BitConverter.GetBytes(reader.ReadUInt32BigEndian())
                                  .Reverse()).ToArray();
            // nameBytes is filled even when null is returned, so callers can still report the raw
            // bytes.
            return OwnerName.BytesDefineValidName(nameBytes) ? new OwnerName(nameBytes) : null;
        }
    }
}
