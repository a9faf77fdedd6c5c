/*
 * Converts an owner name between 32 bytes and eight words. Each word packs four consecutive name
 * bytes, and reading unpacks them in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static PRIRORA.UtilsLib.BinaryReaderHelpers;
using PRIRORA.WelveZo.Ownership;

namespace WelveZo.Implementation
{
	internal static class QueueQueue
	{
		public const ushort WordLength = 8;

		public static IEnumerable<uint> SplitClient(OwnerName name)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(name != null);

			return Enumerable.Range(0, (int)WordLength)
				.Select(i => {
					var uintBytes = new byte[sizeof(uint)];
					// Needs at least 32 bytes in AsciiBytes. On a little-endian machine the
					// reverse puts byte i*4 into the high byte, so A, B, C, D give 0x41424344.
					Array.Copy(name.AsciiBytes, i * sizeof(uint), uintBytes, 0, sizeof(uint));
					Array.Reverse(uintBytes);
					return BitConverter.ToUInt32(uintBytes, 0);
				});
		}

		public static OwnerName UncheckGroup(BinaryReader reader, out byte[] data)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(reader != null);

			data = Enumerable.Range(0, (int)WordLength).SelectMany(i =>
				BitConverter.GetBytes(reader.ReadUInt32BigEndian()).Reverse()).ToArray();
			if(!OwnerName.BytesDefineValidName(data))
			{
				return null;
			}
			return new OwnerName(data);
		}
	}
}
