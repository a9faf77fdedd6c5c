using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo;


namespace WelveZo.Implementation
{
    [Type(typeof(void))]
    internal sealed class MenuItemOptions : TypeCodec
    {
		/// <summary>
		/// Encodes every value as a single zero word; the argument is never inspected, so null is
		/// accepted.
		/// </summary>
		public override IEnumerable<uint> Encode(object obj)
		{
			yield return 0;
		}

		/// <summary>
		/// Reads the one zero word Encode writes and ignores maxWords.
		/// </summary>
		public override object Decode(BinaryReader reader, uint maxWords)
		{
			reader.ReadUInt32();
			return 0;
		}
    }
}
