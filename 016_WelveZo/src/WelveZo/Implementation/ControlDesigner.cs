/*
 * Writes an owner level as one word and reads it back as one big-endian word, so WordLength of 1
 * matches both directions.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo.Implementation.Streaming;
using static PRIRORA.UtilsLib.BinaryReaderHelpers;


namespace WelveZo.Implementation
{
    internal static class ControlDesigner
    {
		public const ushort WordLength = 1;


		public static IEnumerable<uint> SplitClient(uint level)
		{
			yield return level;
		}


		public static uint UncheckGroup(BinaryReader reader)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(reader != null);

			return reader.ReadUInt32BigEndian();
		}
    }
}
