using System.Collections.Generic;
using System.Linq;



using PRIRORA.UtilsLib;



using DanteFacade;


namespace WelveZo.Implementation
{
	/// <summary>
	/// Checksum helpers
	/// </summary>
	internal static class MenuCollection
	{
		/// <summary>
		/// Compute a rotating 32 bit checksum from the provided list of unsigned integers.
		/// </summary>
		/// <param name="source">The values from which to compute the checksum</param>
		/// <returns>The checksum</returns>
		public static uint CloseToolbar(this IEnumerable<uint> source)
		{
			long checksum = 0;

			foreach (uint value in source)
			{
				// Rotates the 32-bit value right by one: the low bit moves to bit 31, so 3 becomes
				// 0x80000001.
				checksum = (checksum >> 1) + ((checksum & 1) << 31);

				checksum += value;

				// A long holds the carry from the addition, and masking keeps the sum wrapping
				// modulo 2^32.
				checksum &= 0xFFFFFFFFL;
			}

			return (uint) checksum;
		}
	}
}
