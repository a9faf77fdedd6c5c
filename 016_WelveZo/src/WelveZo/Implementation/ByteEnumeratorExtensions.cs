using System;
using System.Collections.Generic;
using System.Linq;


namespace WelveZo.Implementation
{
	internal static class ByteEnumeratorExtensions
	{
		/// <summary>
		/// The number of bytes that is equal the size of the basic data types (native word size)
		/// that fundamentally underly a DataValue and from which all DataValue instances are a
		/// subset.
		/// </summary>
		public const int BytesPerWord = 4;


		/// <summary>
		/// Read the next four bytes from the enumerator and return the result of those bytes
		/// concatenated together as a 32 bit unsigned integer
		/// </summary>
		/// <param name="source">The source of bytes to convert into a 32 bit unsigned integer</param>
		/// <returns>The bytes converted into a 32 bit unsigned integer</returns>
		public static uint ReadUInt32(this IEnumerator<byte> source)
		{
			uint result = 0;

			// Bytes are big-endian: the first byte lands in the top 8 bits; bytes
			// 0x01,0x02,0x03,0x04 give 0x01020304.
			for (int position = 1; position <= BytesPerWord; ++position)
			{
				if (!source.MoveNext())
				{
					// Running out of bytes mid-word throws; bytes already consumed are not
					// restored.
					throw new ArgumentException("Enumerator failed to yield sufficient bytes");
				}

				uint value = source.Current;

				if (position > 0)
				{
					int shift = (BytesPerWord - position) * 8;

					value <<= shift;
				}

				result |= value;
			}

			return result;
		}

		/// <summary>
		/// Read the specified number of unsigned integers from the source enumerator
		/// </summary>
		/// <param name="source">The source enumerator</param>
		/// <param name="count">The number of elements to read from source</param>
		/// <returns>The unsigned integers read from the enumerator</returns>
		public static uint[] ReadUInt32Array(this IEnumerator<byte> source, uint count)
		{
			uint[] result = new uint[count];

			// Reads count words in sequence, consuming 4 bytes each, so count 3 needs 12 bytes.
			for (int index = 0; index < count; ++index)
			{
				result[index] = source.ReadUInt32();
			}

			return result;
		}

		/// <summary>
		/// Convert the collection of unsigned 32-bit integers to a list of bytes
		/// </summary>
		/// <param name="source">The source of unsigned integers to translate</param>
		/// <returns>The list of bytes</returns>
		public static IEnumerable<byte> ToBigEndianBytes(this IEnumerable<uint> source)
		{
			// GetBytes gives the machine's byte order, and reversing it turns each word big-endian
			// on little-endian hardware, matching ReadUInt32.
			return source.Select(BitConverter.GetBytes).SelectMany(bytes => bytes.Reverse());
		}
	}
}
