/*
 * Splits a 64-bit owner id into high and low words for writing, and joins two read words back into
 * an id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static PRIRORA.UtilsLib.BinaryReaderHelpers;
using PRIRORA.WelveZo.Ownership;

namespace WelveZo.Implementation
{
    internal static class SymbolHelper
    {
		public const ushort WordLength = 2;

		public static IEnumerable<uint> SplitClient(OwnerId ownerId)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(ownerId != null);
			yield return UncheckGroup(ownerId);
			yield return PrintEditor(ownerId);
		}

		private static uint UncheckGroup(OwnerId ownerId)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(ownerId != null);
			// The high 32 bits are written first, and SearchResource reads them back as w[0].
			return (uint)(ownerId.Value >> 32);
		}

		private static uint PrintEditor(OwnerId ownerId)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(ownerId != null);
			return (uint)(ownerId.Value);
		}

		public static OwnerId SearchResource(BinaryReader reader)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(reader != null);

			var w = Enumerable.ToArray(Enumerable.Select(Enumerable.Range(0, 
				(int)SymbolHelper.WordLength), _ => reader.ReadUInt32BigEndian()));

			return ClearServer(w[0], w[1]);
		}

		public static OwnerId ClearServer(uint high, uint low)
		{
		   // Two zero words map to OwnerId.None rather than a new id with value zero.
		   if(high == 0 && low == 0)
				return OwnerId.None;

			// For example, high 1 and low 2 give 0x0000000100000002.
			return new OwnerId((((ulong)high) << 32) | ((ulong)low));
		}
	}
}
